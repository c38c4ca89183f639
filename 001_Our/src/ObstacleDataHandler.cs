/*
 * Game data for one obstacle type, plugged into the emplacement data framework. It keeps a list of
 * per-level data, where level N is at index N-1, plus the obstacle type, a spawn prefab reference
 * and a localized name and description. The overrides give the base class obstacle-specific
 * instances for properties and modifiers. They also copy each level's _Count into the computed
 * properties. The player's current properties are stored here but flagged with an error log when
 * read before the emplacement is created.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Newtonsoft.Json;

namespace Our
{
	[JsonObject( MemberSerialization.OptIn )]
	public class ObstacleDataHandler : EmplacementDataHandlerBase
	{
		private const string TAG = "ObstacleDataHandlerBase: ";

		[Serializable]
		[TableEditorRowLevelData]
		public class ObstacleLevelData : EmplacementLevelDataBase
		{
			// Player level from which this obstacle level is given (obstacles are not upgraded in the workshop).
			[JsonProperty]
			[SerializeField]
			public int _RequiredPlayerLevel;

			// How many obstacles of this type the defense may hold at this level.
			[JsonProperty]
			[SerializeField]
			public int _Count;
		}

		[Serializable]
		public class ObstaclePropertyModifiers : EmplacementPropertyModifiersBase
		{
			// Info Text: Damage (insert number) to enemy mechas inside of action radius.
			[SerializeField][JsonProperty]
			public GameDataPropertyModifier _DamageModifier = new GameDataPropertyModifier();

			/// <summary>
			/// Only the base combination runs; this override does not touch _DamageModifier.
			/// </summary>
			public override void Combine( EmplacementPropertyModifiersBase otherPropertiesModifiersBase )
			{
				base.Combine( otherPropertiesModifiersBase );
			}

			public override void ModifyEmplacementProperties( EmplacementPropertiesBase propertiesBase )
			{
				base.ModifyEmplacementProperties( propertiesBase );
			}
		}

		public class ObstacleProperties : EmplacementPropertiesBase
		{
			public override void GetPropertyValues( List<float> values )
			{
				base.GetPropertyValues( values );
			}
		}
		
		/// <summary>
		/// Levels are 1-based; level 1 is the first list entry.
		/// </summary>
		public const int _MinObstacleLevel = 1;

		[SerializeField]
		[JsonProperty]
		private List< ObstacleLevelData >	_ObstacleLevelData;

		[SerializeField]
		[JsonProperty]
		public ObstacleType					_ObstacleType;

		[SerializeField]
		[ResourceReference(typeof(GameObject))]
		private ResourceReference			_SpawnPrefabRef;

		[SerializeField]
		private LocalisedString				_ObstacleName;

		[SerializeField]
		private LocalisedString				_ObstacleDescription;

		private ObstacleProperties			_PlayersObstacleProperties;

		/// <summary>
		/// Starts with an empty level list and empty localized strings, so these fields are never
		/// null after construction.
		/// </summary>
		public ObstacleDataHandler()
		{
			_ObstacleName = new LocalisedString();
			_ObstacleDescription = new LocalisedString();

			_ObstacleLevelData = new List< ObstacleLevelData >();
		}

		public ResourceReference SpawnPrefabRef
		{
			get { return _SpawnPrefabRef; }
		}

		public string ObstacleName
		{
			get { return EmplacementName; }
		}

		public override string GameDataTypeID
		{
			// Builds the ID from the enum member name, e.g. a type named X gives "ObstacleX".
			get { return "Obstacle" + _ObstacleType.ToString(); }
		}

		public override string EmplacementName
		{
			// Returned through LocalisedString's conversion to string.
			get { return _ObstacleName; }
		}

		public override string EmplacementDescription
		{
			get { return _ObstacleDescription; }
		}

		public override void Initialize()
		{
			base.Initialize();
		}

		public override int MaxEmplacementLevel
		{
			// Equals the number of configured levels; an empty list gives 0.
			get { return _ObstacleLevelData.Count; }
		}

		public override EmplacementLevelDataBase GetEmplacementLevelData( int level )
		{
			// Level 1 maps to index 0. Level 0 or a level above the count throws an index
			// out-of-range exception.
			return _ObstacleLevelData[level - 1];
		}

		public int MaxObstacleLevel
		{
			get { return MaxEmplacementLevel; }
		}

		public bool IsObstacleCreated
		{
			get { return IsEmplacementCreated; }
		}
		
		public List< ObstacleLevelData > GetObstacleLevelData()
		{
			return _ObstacleLevelData;
		}

		public ObstacleProperties PlayersObstacleProperties
		{
			get
			{
				// The error is only logged; the stored value, which may still be null, is returned
				// anyway.
				if( !IsObstacleCreated )
				{
					Debug.LogError( TAG + "Accessing obstacle data while obstacle wasn't even created!" );
				}

				return _PlayersObstacleProperties;
			}

			private set
			{
				_PlayersObstacleProperties = value;
			}
		}
		
		public override EmplacementPropertiesBase PlayersEmplacementProperties
		{
			get { return PlayersObstacleProperties; }
			// The as-cast stores null if given properties of any other type.
			protected set { PlayersObstacleProperties = value as ObstacleProperties; }
		}

		public override EmplacementPropertiesBase GetEmplacementProperties( int level )
		{
			return CalcPropertiesForLevel( level );
		}

		public ObstacleProperties GetObstacleProperties( int level )
		{
			// A direct cast, so it throws if the base calculation yields a type other than
			// ObstacleProperties.
			return (ObstacleProperties)GetEmplacementProperties( level );
		}

		protected override EmplacementPropertiesBase CreateEmplacementPropertiesInstance()
		{
			return new ObstacleProperties();
		}

		protected override EmplacementPropertyModifiersBase CreateEmplacementPropertyModifiersInstance()
		{
			return new ObstaclePropertyModifiers();
		}
		
		/// <summary>
		/// Empty, so any damage modifier leaves obstacle properties unchanged.
		/// </summary>
		protected override void ModifyDamageProperty( EmplacementPropertiesBase emplacementProperties, float damageModifier )
		{
		}

		protected override void UpdateEmplacementProperties( EmplacementLevelDataBase currentLevelDataBase,
															 EmplacementPropertiesBase propertiesBase )
		{
			base.UpdateEmplacementProperties( currentLevelDataBase, propertiesBase );
			// Throws an invalid-cast exception unless the level data is an ObstacleLevelData. It
			// copies the per-level count after the base update.
			propertiesBase._Count = ( (ObstacleLevelData)currentLevelDataBase )._Count;
		}
	}
}
