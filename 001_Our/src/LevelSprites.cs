/*
 * Serializable list of level thresholds paired with sprite references, used to pick the sprite
 * whose threshold is the highest one not above a given level.
 */
using UnityEngine;
using Our.UI;
using System.Collections.Generic;
using Our;

namespace Our
{
	[System.Serializable]
	public class LevelSprites
	{
		/////////////////
		//consts
		/////////////////
		
		private const string TAG = "LevelSprites: ";
		
		/////////////////
		//local
		/////////////////
		
		[System.Serializable]
		private struct LevelData
		{
			//editor
			[SerializeField]
			public int _Level;
			
			[SerializeField]
			[ResourceReference( typeof(Sprite) )]
			public SpriteReference _Sprite;
		}
	
		[SerializeField]
		private List<LevelData> _LevelList = new List<LevelData>();
		
		/////////////////
		//implementation
		/////////////////
		
		public SpriteReference FindSpriteForLevel( int level )
		{
			//default
			int maxFound = int.MinValue;
			SpriteReference sprite = new SpriteReference();
			
			//search
			for(int a=0; a<_LevelList.Count; a++)
			{
				LevelData data = _LevelList[a];

				//sanity
				if(data._Sprite.PathIsEmpty)
				{
					continue ;
				}

				//check guard
				if(data._Level <= level && maxFound < data._Level)
				{
					//this sprite is better
					maxFound = data._Level;
					// Example: entries at levels 1, 5 and 10 with level 7 give the level 5 sprite.
					// Entries with an empty path are skipped, ties keep the earlier entry, and
					// with no match a newly constructed SpriteReference is returned.
					sprite = data._Sprite;
				}
			}
			
			return sprite;
		}
	}	
}
