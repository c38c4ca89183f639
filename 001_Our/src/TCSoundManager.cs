using System;
using System.Collections.Generic;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// Plays the game's music and sounds and keeps their on/off flags. The flags are read from
	/// PlayerPrefs ("VolumeMusic", "VolumeTCSounds": 1 on, 0 off; on when never set), where the sound
	/// settings write them.
	/// </summary>
	public class TCSoundManager : MonoBehaviour
	{
		#region Constant and Static Fields
		private const string TAG = "TCSoundManager: ";

		private const string _MusicVolumeSaveKey = "VolumeMusic";
		private const string _SoundsVolumeSaveKey = "VolumeTCSounds";

		private static TCSoundManager _Instance;
		#endregion


		#region Types
		/// <summary>
		/// An audio source with the clips it plays, found by the clip's name. It plays only while the
		/// sounds are on.
		/// </summary>
		[Serializable]
		public class SoundSource
		{
			[SerializeField] private AudioSource _AudioSource;
			[SerializeField] private List<AudioClip> _Clips = new List<AudioClip>();

			public void PlayClip(string clipName)
			{
				if (!TCSoundManager.Get().GetTCSoundsEnabled())
					return;

				AudioClip clip = _Clips.Find(c => c != null && c.name == clipName);
				if (clip == null || _AudioSource == null)
				{
					Debug.LogWarning(TAG + "Couldn't find sound \"" + clipName + "\"!");
					return;
				}

				_AudioSource.PlayOneShot(clip);
			}
		}
		#endregion


		#region Inspector
		[SerializeField] private AudioSource _MusicSource;
		[SerializeField] private SoundSource _GuiAudioSource = new SoundSource();
		[SerializeField] private SoundSource _SoundsAudioSource = new SoundSource();
		#endregion


		#region Fields
		private bool _MusicEnabled = true;
		private bool _TCSoundsEnabled = true;
		#endregion


		#region Getters
		public static TCSoundManager Get()
		{
			return _Instance;
		}
		#endregion


		#region Properties
		public SoundSource GuiAudioSource
		{
			get { return _GuiAudioSource; }
		}
		#endregion


		#region Public / Instance Methods
		public bool GetMusicEnabled()
		{
			return _MusicEnabled;
		}


		public void SetMusicEnabled(bool enabled)
		{
			_MusicEnabled = enabled;

			if (_MusicSource != null)
				_MusicSource.mute = !enabled;
		}


		public bool GetTCSoundsEnabled()
		{
			return _TCSoundsEnabled;
		}


		public void SetTCSoundsEnabled(bool enabled)
		{
			_TCSoundsEnabled = enabled;
		}


		//! Plays a game sound by its id (the clip's name).
		public void Play(string soundID)
		{
			_SoundsAudioSource.PlayClip(soundID);
		}
		#endregion


		#region MonoBehaviour
		protected void Awake()
		{
			if (_Instance == null)
			{
				_Instance = this;
				DontDestroyOnLoad(gameObject);
			}
			else
			{
				Debug.Log(TAG + "Object alredy exists in scene. Destroying duplicate: " + gameObject.name);
				DestroyImmediate(gameObject);
				return;
			}

			SetMusicEnabled(PlayerPrefs.GetInt(_MusicVolumeSaveKey, 1) != 0);
			SetTCSoundsEnabled(PlayerPrefs.GetInt(_SoundsVolumeSaveKey, 1) != 0);
		}


		protected void Start()
		{
			if (_MusicSource != null)
				_MusicSource.Play();
		}


		protected void OnDestroy()
		{
			if (_Instance == this)
				_Instance = null;
		}
		#endregion
	}
}
