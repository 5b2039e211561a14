// Stand-in for the Unity engine (UnityEngine): sound (AudioClip, AudioSource, AudioLowPassFilter); nothing is heard, play position follows game time
using System;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		/// Seconds of sound; a blank clip (art with no file) is zero long.
		public float length { get; internal set; }
	}

	/// Keeps what is set on it; Play starts a position that runs with game time to the clip's end.
	public sealed class AudioSource : Behaviour
	{
		bool m_playing, m_paused;
		float m_start, m_pausedAt;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public float pan { get; set; }
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;

		float Elapsed { get { return ((m_paused ? m_pausedAt : Time.time) - m_start) * Mathf.Abs(pitch); } }
		float Length { get { return clip == null ? 0f : clip.length; } }
		/// Playback position in seconds.
		public float time
		{
			get
			{
				if (!m_playing) return 0f;
				float t = Mathf.Max(Elapsed, 0f), len = Length;
				return len <= 0f ? 0f : loop ? t % len : Mathf.Min(t, len);
			}
			set { m_start = (m_paused ? m_pausedAt : Time.time) - value / Mathf.Max(Mathf.Abs(pitch), 0.0001f); }
		}
		public bool isPlaying
		{
			get
			{
				if (m_playing && !loop && Elapsed >= Length) m_playing = false;
				return m_playing && !m_paused;
			}
		}

		public void Play() { m_playing = clip != null; m_paused = false; m_start = Time.time; }
		public void PlayDelayed(float delay) { Play(); m_start += delay; }
		public void Stop() { m_playing = false; m_paused = false; }
		public void Pause() { if (m_playing && !m_paused) { m_paused = true; m_pausedAt = Time.time; } }
	}

	public sealed class AudioLowPassFilter : Behaviour
	{
		public float cutoffFrequency { get; set; } = 5000f;
		public float lowpassResonaceQ { get; set; } = 1f;
	}
}
