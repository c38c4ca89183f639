using UnityEngine;

namespace Our
{
	/// <summary>
	/// The time limit of a combat objective: succeeded while time remains, failed once it has run out
	/// (counted on the mission clock).
	/// </summary>
	public class TimedObjective : MonoBehaviour
	{
		private const string TAG = "TimedObjective: ";

		private static TimedObjective _Instance;

		[SerializeField]
		[Tooltip("Time allowed. [s]")]
		private float _TimeLimitSeconds = 180.0f;

		public static TimedObjective Get()
		{
			return _Instance;
		}

		public float RemainingTime
		{
			get
			{
				CombatSceneController controller = CombatSceneController.Get();
				float elapsed = controller != null ? controller.GetCurrentMissionTimeSeconds() : 0.0f;
				return Mathf.Max(0.0f, _TimeLimitSeconds - elapsed);
			}
		}

		void Awake()
		{
			_Instance = this;
		}

		public bool Succeeded()
		{
			return RemainingTime > 0.0f;
		}

		public bool Failed()
		{
			return RemainingTime <= 0.0f;
		}
	}
}
