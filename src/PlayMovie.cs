/*
 * Full-screen movie player on a GUITexture that starts playing as soon as the object wakes.
 */
using UnityEngine;
using System;

[Serializable]
class PlayMovie : MonoBehaviour {

    [SerializeField]
    private float isPlay;
    private MovieTexture mTexture;

    public bool IsPlay
    {
        get
        {
            // Reads only the serialized float; any nonzero value counts as playing.
            return isPlay != 0f;
        }
    }

    private void Awake()
    {
        // Centres the inset on the texture's position and sizes it to the screen: at 1920x1080 the
        // rect is (-960, -540, 1920, 1080).
        guiTexture.pixelInset = new Rect(-Screen.width / 2f, -Screen.height / 2f, Screen.width, Screen.height);
        guiTexture.enabled = false;
        mTexture = guiTexture.texture as MovieTexture;
        Play();
    }

    public void Play()
    {
        guiTexture.enabled = true;
        mTexture.Play();
    }

    public void Stop()
    {
        guiTexture.enabled = false;
        mTexture.Stop();
    }
}
