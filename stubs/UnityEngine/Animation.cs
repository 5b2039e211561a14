// Stand-in for the Unity engine (UnityEngine): animation (Animation, AnimationClip, Animator, AnimationCurve); states are kept and run with game time, nothing moves
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AnimationClip : Object
	{
		/// Seconds; a blank clip (art with no file) is zero long.
		public float length { get; internal set; }
	}

	/// Plays clips by name; a clip plays from Play until Stop or until its length of game time has passed.
	public sealed class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationClip> m_clips = new Dictionary<string, AnimationClip>();
		string m_playing;
		float m_start;

		public AnimationClip clip { get; set; }

		public bool isPlaying
		{
			get
			{
				if (m_playing != null && Time.time - m_start >= m_clips[m_playing].length) m_playing = null;
				return m_playing != null;
			}
		}

		public bool IsPlaying(string name) { return isPlaying && m_playing == name; }

		/// The default clip; false when there is none.
		public bool Play() { return clip != null && Play(clip.name); }
		/// A clip the view does not carry is a blank one of that name, as art with no file is.
		public bool Play(string animation)
		{
			if (string.IsNullOrEmpty(animation)) return false;
			AnimationClip c;
			if (!m_clips.TryGetValue(animation, out c))
			{
				c = clip != null && clip.name == animation ? clip : new AnimationClip { name = animation };
				m_clips[animation] = c;
			}
			if (clip == null) clip = c;
			m_playing = animation;
			m_start = Time.time;
			return true;
		}
		public void CrossFade(string animation) { Play(animation); }
		public void Stop() { m_playing = null; }
		public void Stop(string name) { if (m_playing == name) m_playing = null; }
	}

	/// Keeps the state last played and its speed.
	public class Animator : Behaviour
	{
		public float speed { get; set; } = 1f;
		public string stateName { get; private set; }
		public void Play(string stateName) { this.stateName = stateName; }
		public void Play(string stateName, int layer, float normalizedTime) { this.stateName = stateName; }
	}

	[Serializable]
	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
		public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}

	/// A curve through keyframes, Hermite between neighbours, held flat outside them; no keys gives 0.
	[Serializable]
	public class AnimationCurve
	{
		Keyframe[] m_keys = new Keyframe[0];
		public AnimationCurve() { }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
		public Keyframe[] keys { get { return (Keyframe[])m_keys.Clone(); } set { m_keys = value == null ? new Keyframe[0] : (Keyframe[])value.Clone(); Array.Sort(m_keys, (a, b) => a.time.CompareTo(b.time)); } }
		public int length { get { return m_keys.Length; } }
		public float Evaluate(float time)
		{
			Keyframe[] keys = m_keys;
			int n = keys.Length;
			if (n == 0) return 0f;
			if (time <= keys[0].time) return keys[0].value;
			if (time >= keys[n - 1].time) return keys[n - 1].value;
			int i = 1;
			while (keys[i].time < time) i++;
			Keyframe a = keys[i - 1], b = keys[i];
			float dt = b.time - a.time, t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
			return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * dt * a.outTangent + (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * dt * b.inTangent;
		}
	}
}
