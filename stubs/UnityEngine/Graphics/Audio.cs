// Stand-in for the Unity engine's UnityEngine.AudioClip and AudioSource: no sound.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
	}

	public sealed class AudioSource : Behaviour
	{
		public bool mute { get; set; }

		public void Play() { }
		public void PlayOneShot(AudioClip clip) { }
	}
}
