/*
 * Serializable player settings for resolution, display, input, audio, quality and language. Music
 * and sound default to on, and every other field starts at its type default.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerOptions
{
    public int rezWidth;
    public int rezHeight;
    public bool fullscreen;
    public bool isClickAndClick;
    public bool isMusic = true;
    public bool isSound = true;
    public QualityLevel quality;
    public string language;
}
