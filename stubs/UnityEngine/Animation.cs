// Stand-in for the Unity engine (UnityEngine), written for this project: animations keep time and fire their events; nothing moves.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> m_States = new List<AnimationState>();
		[NonSerialized] readonly List<AnimationState> m_Queue = new List<AnimationState>();
		[NonSerialized] int m_Plays;
		public AnimationClip clip;

		// The clips are art that is not here: a name that was never added gets a zero-length clip of that name.
		public AnimationState this[string name] { get { return State(name); } }
		AnimationState State(string name)
		{
			AnimationState s = m_States.Find(x => x.name == name);
			if (s == null) { AnimationClip c = new AnimationClip(); c.m_Name = name; AddClip(c, name); s = m_States[m_States.Count - 1]; }
			return s;
		}
		public void AddClip(AnimationClip clip, string newName)
		{
			m_States.RemoveAll(x => x.name == newName);
			AnimationState s = new AnimationState();
			s.m_Clip = clip; s.m_Name = newName;
			m_States.Add(s);
		}
		public AnimationClip GetClip(string name) { AnimationState s = m_States.Find(x => x.name == name); return s != null ? s.m_Clip : null; }
		public int GetClipCount() { return m_States.Count; }
		public IEnumerator GetEnumerator() { return m_States.ToArray().GetEnumerator(); }

		public bool isPlaying { get { return m_States.Exists(s => s.m_Playing); } }
		public bool IsPlaying(string name) { AnimationState s = m_States.Find(x => x.name == name); return s != null && s.m_Playing; }

		public bool Play() { return clip != null && Play(clip.name); }
		public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
		public bool Play(string animation, PlayMode mode)
		{
			AnimationState s = State(animation);
			float time = s.time;
			Stop();
			s.m_Playing = true; s.time = time; m_Plays++; // as in Unity, a clip is rewound when it ends or stops, not when it starts
			return true;
		}
		public bool Play(string animation, AnimationPlayMode mode) { return Play(animation, PlayMode.StopSameLayer); }
		public void CrossFade(string animation) { Play(animation); }
		public AnimationState PlayQueued(string animation) { return Queue(animation); }
		public AnimationState CrossFadeQueued(string animation) { return Queue(animation); }
		public AnimationState CrossFadeQueued(string animation, float fadeLength) { return Queue(animation); }
		AnimationState Queue(string animation)
		{
			AnimationState s = State(animation);
			if (isPlaying) m_Queue.Add(s); else Play(animation);
			return s;
		}
		public void Stop() { foreach (AnimationState s in m_States) { s.m_Playing = false; s.time = 0f; } m_Queue.Clear(); }
		public void Sample() { }

		// One frame of every playing animation: time goes on, events between the old and new time are sent, ended clips stop and the queue goes on.
		internal static void StepAll()
		{
			foreach (Object o in Object.FindObjectsOfType(typeof(Animation)))
			{
				Animation a = (Animation)o;
				if (a.enabled && !a.m_Destroyed) a.Step(Time.deltaTime);
			}
		}
		void Step(float dt)
		{
			foreach (AnimationState s in m_States.ToArray())
			{
				if (!s.m_Playing) continue;
				float from = s.time;
				s.time += dt * s.speed;
				bool ended = s.speed >= 0f ? s.time >= s.length : s.time <= 0f;
				float lo = Math.Min(from, s.time), hi = Math.Max(from, s.time);
				int plays = m_Plays;
				foreach (AnimationEvent e in s.m_Clip.m_Events.ToArray())
					if (((e.time >= lo && e.time < hi) || (ended && e.time == s.time)) && gameObject.active)
						gameObject.SendMessage(e.functionName, null, e.messageOptions);
				// what an event played (this clip again, or another) stands: the ended clip stops only if no event played
				if (ended && plays == m_Plays)
				{
					s.m_Playing = false; s.time = 0f;
					if (m_Queue.Count > 0) { AnimationState next = m_Queue[0]; m_Queue.RemoveAt(0); next.m_Playing = true; next.time = 0f; }
				}
			}
		}
	}

	public sealed class AnimationState
	{
		internal AnimationClip m_Clip;
		internal string m_Name;
		[NonSerialized] internal bool m_Playing;
		public float time, speed = 1f;
		public string name { get { return m_Name; } }
		public float length { get { return m_Clip.length; } }
	}

	public sealed class AnimationClip : Object
	{
		internal readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();
		public float length { get; set; }
		public void AddEvent(AnimationEvent evt) { m_Events.Add(evt); }
	}

	public sealed class AnimationEvent
	{
		public string functionName;
		public float time;
		public SendMessageOptions messageOptions;
	}

	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum AnimationPlayMode { Stop = 0, Queue = 1, Mix = 2 }
}
