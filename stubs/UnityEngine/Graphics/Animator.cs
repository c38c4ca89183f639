// Stand-in for the Unity engine's UnityEngine.Animator and its state types: the parameters are kept (by name hash)
// and can be read back; there is no controller, so no state machine runs and no clip plays.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

	public class AnimatorControllerParameter
	{
		public string name { get; set; }
		public AnimatorControllerParameterType type { get; set; }
	}

	public struct AnimatorStateInfo
	{
		internal float m_NormalizedTime;

		public float normalizedTime { get { return m_NormalizedTime; } }
	}

	public struct AnimatorClipInfo
	{
		public float weight { get { return 0f; } }
	}

	public class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<int, object> m_Values = new Dictionary<int, object>();
		readonly Dictionary<int, AnimatorControllerParameter> m_Parameters = new Dictionary<int, AnimatorControllerParameter>();
		AnimatorStateInfo m_State;

		public float speed { get; set; } = 1f;

		//! A stable 32-bit FNV-1a hash of the name.
		public static int StringToHash(string name)
		{
			unchecked
			{
				uint hash = 2166136261;
				foreach (char c in name ?? "") hash = (hash ^ c) * 16777619;
				return (int)hash;
			}
		}

		//! The parameters set so far (the stand-in has no controller to declare them).
		public AnimatorControllerParameter[] parameters { get { return m_Parameters.Values.ToArray(); } }

		void Set(string name, object value, AnimatorControllerParameterType type)
		{
			int id = StringToHash(name);
			if (!m_Parameters.ContainsKey(id)) m_Parameters[id] = new AnimatorControllerParameter { name = name, type = type };
			m_Values[id] = value;
		}

		T Get<T>(int id) { object v; return m_Values.TryGetValue(id, out v) && v is T ? (T)v : default(T); }

		public void SetBool(string name, bool value) { Set(name, value, AnimatorControllerParameterType.Bool); }
		public void SetBool(int id, bool value) { m_Values[id] = value; }
		public bool GetBool(string name) { return Get<bool>(StringToHash(name)); }
		public void SetInteger(string name, int value) { Set(name, value, AnimatorControllerParameterType.Int); }
		public void SetInteger(int id, int value) { m_Values[id] = value; }
		public void SetFloat(string name, float value) { Set(name, value, AnimatorControllerParameterType.Float); }
		//! A trigger stays set until reset (no state machine consumes it).
		public void SetTrigger(string name) { Set(name, true, AnimatorControllerParameterType.Trigger); }
		public void SetTrigger(int id) { m_Values[id] = true; }
		public void ResetTrigger(string name) { m_Values[StringToHash(name)] = false; }

		public bool IsInTransition(int layerIndex) { return false; }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return m_State; }
		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) { return new AnimatorClipInfo[0]; }

		public void Play(string stateName, int layer = -1, float normalizedTime = 0f) { Play(StringToHash(stateName), layer, normalizedTime); }
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f)
		{
			m_State.m_NormalizedTime = normalizedTime;
		}

		//! Evaluates the animator by hand: no clip, so nothing changes.
		public void Update(float deltaTime) { }
	}
}
