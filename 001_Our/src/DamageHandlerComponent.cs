using UnityEngine;
using GameAction = AnimBehaviourBase.Action;

namespace Our
{
	/// <summary>
	/// Hands the damage actions that reach its object's ActionCentral to the object's
	/// IDamageReceiver.
	/// </summary>
	[RequireComponent(typeof(ActionCentral))]
	public class DamageHandlerComponent : MonoBehaviour
	{
		private const string TAG = "DamageHandlerComponent: ";

		private IDamageReceiver _Receiver;

		void Awake()
		{
			GetComponent<ActionCentral>()._OnActionReceived += OnActionReceived;
		}

		void OnDestroy()
		{
			ActionCentral actionCentral = GetComponent<ActionCentral>();
			if (actionCentral != null)
			{
				actionCentral._OnActionReceived -= OnActionReceived;
			}
		}

		private void OnActionReceived(GameAction action)
		{
			DamageAction damageAction = action as DamageAction;

			// Looked up here: the receiver is added after this required component.
			if (_Receiver == null)
			{
				_Receiver = GetComponent<IDamageReceiver>();
			}

			if (damageAction == null || _Receiver == null || !_Receiver.IsAlive())
			{
				return;
			}

			_Receiver.ShowDamage(_Receiver.TakeDamage(damageAction.Damage));
		}
	}
}
