using System.Collections.Generic;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// Damage given to a target: applied by the target's DamageHandlerComponent when received, then
	/// finished at once.
	/// </summary>
	public class DamageAction : AnimBehaviourBase.Action
	{
		private const string TAG = "DamageAction: ";

		private readonly MonoBehaviour _Target;
		private readonly float _Damage;

		public float Damage { get { return _Damage; } }

		public DamageAction(MonoBehaviour creator, MonoBehaviour target, float damage)
			: base(creator)
		{
			_AutoActivate = true;
			_Target = target;
			_Damage = damage;
		}

		public MonoBehaviour GetTarget()
		{
			return _Target;
		}

		public override void OnReceived(ActionCentral receiver)
		{
			base.OnReceived(receiver);
			Finish(this);
		}

		/// <summary>
		/// An explosion on the cell at the position: the full damage to what stands on that cell,
		/// the splash damage to what stands on the eight cells around it (each target once, with
		/// the larger amount).
		/// </summary>
		public static List<DamageAction> ShortRangedExplosion(MonoBehaviour creator, Vector3 position, float damage, float splashDamage)
		{
			var result = new List<DamageAction>();
			var damages = new Dictionary<MonoBehaviour, float>();

			Grid grid = Grid.GetActiveGrid();
			GridCell center = grid.GetClosestCell(position);

			for (int x = center.CellIndexX - 1; x <= center.CellIndexX + 1; x++)
			{
				for (int y = center.CellIndexY - 1; y <= center.CellIndexY + 1; y++)
				{
					if (!grid.IsValidCellIndex(x, y))
					{
						continue;
					}

					float cellDamage = (x == center.CellIndexX && y == center.CellIndexY) ? damage : splashDamage;

					foreach (MonoBehaviour target in grid.GetCell(x, y).GetDamageReceivers())
					{
						float known;
						if (!damages.TryGetValue(target, out known) || known < cellDamage)
						{
							damages[target] = cellDamage;
						}
					}
				}
			}

			foreach (KeyValuePair<MonoBehaviour, float> entry in damages)
			{
				result.Add(new DamageAction(creator, entry.Key, entry.Value));
			}

			return result;
		}
	}
}
