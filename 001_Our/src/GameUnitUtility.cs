/*
 * Finds the game data handler behind a unit object by looking at which unit component it carries.
 */
using UnityEngine;

namespace Our
{
	public static class GameUnitUtility
	{
		/////////////////////
		// consts          //
		/////////////////////
		
		private const string TAG = "GameUnitUtility: ";
		
		public static GameDataHandlerBase GetUnitDataHandler( GameObject unitGameObject )
		{
			Soldier soldier = unitGameObject.GetComponent<Soldier>();
			Cover cover = unitGameObject.GetComponent<Cover>();
			
			GameDataHandlerBase unitDataHandler = null;
			
			// A Soldier wins over a Cover when both are present; with neither, null is returned.
			if(soldier != null)
			{
				unitDataHandler = soldier.SoldierDataHandler;
			}
			else if(cover != null)
			{
				unitDataHandler = cover.GetCoverGameData;
			}
			
			return unitDataHandler;
		}
	}
}
