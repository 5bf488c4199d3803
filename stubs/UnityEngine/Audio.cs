// Stand-in for Unity's audio: sources and mixers hold their values; no sound is played.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length = 1f;
		public int samples = 44100;
		public int channels = 1;
		public int frequency = 44100;
	}

	public class AudioSource : Behaviour
	{
		private float playStarted = -1f;

		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		public float time;
		public AudioMixerGroup outputAudioMixerGroup;

		/// <summary>Plays for the clip's length on the stand-in clock (for ever when looping).</summary>
		public bool isPlaying
		{
			get
			{
				if (this.playStarted < 0f || this.clip == null)
				{
					return false;
				}
				return this.loop || Time.time - this.playStarted < this.clip.length / Math.Max(0.01f, Math.Abs(this.pitch));
			}
		}

		public void Play()
		{
			this.playStarted = Time.time;
		}

		/// <summary>
		/// The delay is ignored and the clip starts now, unlike Unity, which waits that many
		/// samples at 44.1 kHz.
		/// </summary>
		public void Play(ulong _delay)
		{
			this.Play();
		}

		public void PlayDelayed(float _delay)
		{
			this.playStarted = Time.time + _delay;
		}

		/// <summary>
		/// Does nothing and leaves isPlaying unchanged, unlike Unity, where the clip plays once
		/// over the source.
		/// </summary>
		public void PlayOneShot(AudioClip _clip)
		{
		}

		public void PlayOneShot(AudioClip _clip, float _volumeScale)
		{
		}

		public void Stop()
		{
			this.playStarted = -1f;
		}

		public void Pause()
		{
			this.playStarted = -1f;
		}

		public void UnPause()
		{
			this.playStarted = Time.time;
		}
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
		public static bool pause;
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixerGroup : Object
	{
		public AudioMixer audioMixer { get; internal set; }
	}

	/// <summary>Holds the exposed parameters set on it.</summary>
	public class AudioMixer : Object
	{
		private readonly Dictionary<string, float> values = new Dictionary<string, float>();

		public bool SetFloat(string _name, float _value)
		{
			this.values[_name] = _value;
			return true;
		}

		public bool GetFloat(string _name, out float _value)
		{
			return this.values.TryGetValue(_name, out _value);
		}

		public bool ClearFloat(string _name)
		{
			return this.values.Remove(_name);
		}

		public AudioMixerGroup[] FindMatchingGroups(string _subPath)
		{
			return new[] { new AudioMixerGroup { name = _subPath, audioMixer = this } };
		}
	}
}
