// Stand-in for the Unity engine (UnityEngine), written for this project: audio keeps its play state and plays nothing.
using System;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		internal float length { get; set; }
	}

	public sealed class AudioSource : Behaviour
	{
		[NonSerialized] bool m_Playing;
		[NonSerialized] float m_StartTime;
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;

		// Playing from Play() until Stop(), or until the clip's length has passed if it does not loop.
		public bool isPlaying { get { return m_Playing && (loop || (clip != null && Time.time < m_StartTime + clip.length)); } }
		public void Play() { m_Playing = true; m_StartTime = Time.time; }
		public void Stop() { m_Playing = false; }
		public void PlayOneShot(AudioClip clip) { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
	}

	public sealed class AudioListener : Behaviour { }
}
