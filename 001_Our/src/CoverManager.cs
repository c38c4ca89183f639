using System.Collections.Generic;
using Quanolix.Utility;

namespace Our
{
	/// <summary>
	/// The covers placed in the combat scene.
	/// </summary>
	public class CoverManager : GameObjectManager<Cover, CoverManager>
	{
		public List<Cover> AllCovers
		{
			get { return ObjectList; }
		}

		/// <summary>
		/// A cover the player has placed; it counts in the battle's stats.
		/// </summary>
		public override bool Register(Cover cover)
		{
			bool registered = base.Register(cover);
			if (registered && CombatSceneController.Get() != null)
			{
				CombatSceneController.Get().BattleStats.AddDeployedUnit(cover.GetCoverGameData);
			}
			return registered;
		}

		/// <summary>
		/// Takes a destroyed cover out of the scene; leaving the grid follows from its OnDestroy.
		/// </summary>
		public void DestroyCover(Cover cover)
		{
			Unregister(cover);
			cover.SetState(Cover.CoverState.Destroyed);
			Destroy(cover.gameObject);
		}
	}
}
