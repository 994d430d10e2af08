/*
 * Plays sound effects and one music track on a lazily created object that survives level loads.
 * One-shots share one source, each looping effect gets its own source until DestroyAllLoopSounds,
 * and music runs on a looping source whose volume a coroutine fades.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public static SoundManager Instance
    {
        get
        {
            if (sInstance == null)
            {
                GameObject go = new GameObject("SoundManager");
                DontDestroyOnLoad(go);
                sInstance = go.AddComponent<SoundManager>();
            }
            return sInstance;
        }
    }

    public bool CUTSOUNDS;

    void Awake()
    {
        mSound = gameObject.AddComponent<AudioSource>();
        mMusic = gameObject.AddComponent<AudioSource>();
        mMusic.loop = true;
    }

    public void PlaySound(string name, bool loop)
    {
        // Checked when the sound plays, so a delayed sound is also skipped if sound was cut during
        // its delay.
        if (CUTSOUNDS) return;

        AudioClip clip = Resources.Load(name, typeof(AudioClip)) as AudioClip;
        if (!loop)
        {
            mSound.PlayOneShot(clip);
            return;
        }
        AudioSource source = gameObject.AddComponent<AudioSource>();
        source.clip = clip;
        source.loop = true;
        source.Play();
        mLoopSounds.Add(source);
    }

    public void DelayPlaySound(string name, bool loop, float delay)
    {
        StartCoroutine(DelayedSound(name, loop, delay));
    }

    private IEnumerator DelayedSound(string name, bool loop, float delay)
    {
        yield return new WaitForSeconds(delay);
        PlaySound(name, loop);
    }

    public void DestroyAllLoopSounds()
    {
        foreach (AudioSource source in mLoopSounds)
        {
            Destroy(source);
        }
        mLoopSounds.Clear();
    }

    public void PlayMusic(MusicTrack track, float fade)
    {
        // Asking for the track that is already playing does nothing, so its fade is not restarted.
        if (track == mCurrentTrack && mMusic.isPlaying) return;

        mCurrentTrack = track;
        // Stops any running fade, and with it any sound still waiting in DelayPlaySound.
        StopAllCoroutines();
        if (track == MusicTrack.NONE || !GameManager.Instance.isMusic)
        {
            mMusic.Stop();
            return;
        }
        // The clip is found as "Music/" plus the enum member's name.
        mMusic.clip = Resources.Load("Music/" + track, typeof(AudioClip)) as AudioClip;
        mMusic.Play();
        StartCoroutine(FadeMusic(0f, 1f, fade));
    }

    public void StopCurrentMusic(float fade)
    {
        mCurrentTrack = MusicTrack.NONE;
        StopAllCoroutines();
        StartCoroutine(FadeMusic(mMusic.volume, 0f, fade));
    }

    private IEnumerator FadeMusic(float from, float to, float time)
    {
        // Volume moves linearly: fading from 0 to 1 over 2 seconds gives 0.5 after 1 second; a
        // time of 0 or less skips the loop and sets the end volume at once.
        for (float t = 0; t < time; t += Time.deltaTime)
        {
            mMusic.volume = Mathf.Lerp(from, to, t / time);
            yield return null;
        }
        mMusic.volume = to;
        // Only a fade to silence stops the source.
        if (to == 0f) mMusic.Stop();
    }

    private static SoundManager sInstance;

    private AudioSource mSound;
    private AudioSource mMusic;
    private MusicTrack mCurrentTrack = MusicTrack.NONE;
    private List<AudioSource> mLoopSounds = new List<AudioSource>();
}
