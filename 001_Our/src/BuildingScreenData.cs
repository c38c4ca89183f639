using System;
using UnityEngine;
using Our;

namespace Our
{
	/// <summary>
	/// Defines data to be used around parent screen classes.
	/// Defines data connected to displaying UI and results of buildings of same type.
	/// ATTN: Multiple instances of this class can exist with this config file. Keep this in mind when chosing were to add various data.
	/// For example you shouldn't add overall soldier limit upgrade here as this is a single overall config. 
	/// Also you don't need another instance of it. In these cases use data of some other configuration asset.
	/// </summary>
	public class BuildingScreenData : ScriptableObject
	{
		//-------------------------------------------------------------
		// Constants.
		//-------------------------------------------------------------

		private const string TAG = "BuildingScreenData: ";

		//-------------------------------------------------------------
		// Types.
		//-------------------------------------------------------------
		
		/// <summary>
		/// Defines strings that represent status of cover.
		/// </summary>
		[System.Serializable]
		public class StatusStrings
		{
			/// <summary>
			/// Public and serialized, so these texts can be edited per asset in the Inspector; the
			/// assigned values are only the defaults.
			/// </summary>
			[SerializeField]
			public string _Standard = "Standard";

			[SerializeField]
			public string _Elite = "Elite";
		}
		
		//-------------------------------------------------------------
		// Fields - Serialized.
		//-------------------------------------------------------------
		
		[SerializeField]
		[Tooltip("Color of label indicating positive change of a property.")]
		public Color _PositivePropertyValueChangeColor = Color.green;

		/// <summary>
		/// These colors are read by screens that show property changes, for example a stat rising
		/// on upgrade.
		/// </summary>
		[SerializeField]
		[Tooltip("Color of label indicating negative change of a property.")]
		public Color _NegativePropertyValueChangeColor = Color.red;

		/// <summary>
		/// Holds the texts used for the Standard and Elite cover states.
		/// </summary>
		[SerializeField]
		[Tooltip("")]
		public StatusStrings _CoverStatusStrings = new StatusStrings();
	}
}
