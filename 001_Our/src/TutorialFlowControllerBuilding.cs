using UnityEngine;

namespace Our
{
	/// <summary>
	/// Tutorial of a building's screen: starts the first time that screen opens (subclasses hook
	/// ScreenOpened to the screen's opened event) and runs once; the flag is saved per building
	/// name.
	/// </summary>
	public abstract class TutorialFlowControllerBuilding : TutorialFlowController
	{
		#region Constants -> Private

		private const string TAG = "TutorialFlowControllerBuilding: ";

		#endregion // Constants -> Private

		#region Fields -> Private

		private int _CachedNumInits;

		private bool _ScreenOpened;

		#endregion // Fields -> Private

		#region Properties -> Protected

		protected abstract string _BuildingName { get; }

		#endregion // Properties -> Protected

		#region Methods -> Protected

		protected void ScreenOpened()
		{
			_ScreenOpened = true;
		}

		protected override bool CheckStartCondition()
		{
			if (_CachedNumInits >= 1) {
				gameObject.SetActive(false);
				return false;
			}

			return _ScreenOpened;
		}

		protected override void OnTutorialFinished()
		{
			GameSaveController.Get().SetInt(GetSaveString(), 1);

			gameObject.SetActive(false);
		}

		#endregion // Methods -> Protected

		#region Unity Methods

		protected override void Start()
		{
			_CachedNumInits = GameSaveController.Get().GetInt(GetSaveString(), 0);

			base.Start();
		}

		protected override void OnDisable()
		{
			base.OnDisable();
		}

		#endregion // Unity Methods

		#region Methods -> Private

		private string GetSaveString()
		{
			return "tutorial_building_screen_" + _BuildingName;
		}

		#endregion // Methods -> Private
	}
}
