// Stand-in for the Unity engine's UnityEngine.AudioClip and AudioSource: no sound; a clip "plays" for its length
// in game time (a blank clip lasts 0 s), a looping one until stopped.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		[SerializeField] float m_Length;

		public float length { get { return m_Length; } }
	}

	public sealed class AudioSource : Behaviour
	{
		bool m_Playing;
		float m_StartedAt;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;

		public bool isPlaying
		{
			get { return m_Playing && (loop || (clip != null && Time.time - m_StartedAt < clip.length)); }
		}

		public void Play() { m_Playing = true; m_StartedAt = Time.time; }
		public void Stop() { m_Playing = false; }
		public void Pause() { m_Playing = false; }
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}
}
