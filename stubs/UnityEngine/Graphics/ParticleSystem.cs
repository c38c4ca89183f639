// Stand-in for the Unity engine's UnityEngine.ParticleSystem: no particles; a system plays for its duration in game
// time (until stopped when it loops), with its children.
namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		[SerializeField] float m_Duration = 5f;
		[SerializeField] bool m_Loop = true;
		bool m_Playing;
		float m_Time;
		float m_StartedAt;

		public float duration { get { return m_Duration; } }
		public int particleCount { get { return 0; } }

		public float time
		{
			get { return m_Playing ? Time.time - m_StartedAt : m_Time; }
			set { m_Time = value; m_StartedAt = Time.time - value; }
		}

		public bool isPlaying { get { return m_Playing && (m_Loop || time < m_Duration); } }

		ParticleSystem[] Systems(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };
		}

		public void Play(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				if (ps.isPlaying) continue;
				ps.m_StartedAt = Time.time - ps.m_Time;
				ps.m_Playing = true;
			}
		}

		public void Stop(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				ps.m_Playing = false;
				ps.m_Time = 0f;
			}
		}
	}
}
