using System.Linq;
using Our.UI;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// The scene controller of the base's defense editor: the grid the player lays the defense out
	/// on and the command points the layout may spend, as in combat, and how many of each
	/// count-limited emplacement (obstacles) the layout holds.
	/// </summary>
	public class DefenseEditorController : CombatSceneController, ObstacleManager.IListener
	{
		#region Constants -> Private

		private const string TAG = "DefenseEditorController: ";

		#endregion // Constants -> Private

		#region Delegates

		public delegate void OnEmplacementUsageChangedDelegate(string gameDataTypeID, int currentCount, int maxCount);

		public event OnEmplacementUsageChangedDelegate OnEmplacementUsageChanged = delegate { };

		#endregion // Delegates

		#region Fields -> Serialized

		//! Particles shown when an emplacement on the grid is picked up to be moved.
		[SerializeField]
		protected GameObject _EmplacementPickupParticles;

		#endregion // Fields -> Serialized

		#region Properties -> Public

		public GameObject EmplacementPickupParticles
		{
			get { return _EmplacementPickupParticles; }
		}

		#endregion // Properties -> Public

		#region Static Methods -> Public

		public static new DefenseEditorController Get()
		{
			return _Instance as DefenseEditorController;
		}

		#endregion // Static Methods -> Public

		#region Methods -> Public

		/// <summary>
		/// How many of the emplacement the current layout holds, out of the most it may hold.
		/// </summary>
		public EmplacementUsageCount GetDataHandlerWithUsageCount(string gameDataTypeID)
		{
			EmplacementDataHandlerBase emplacement = (EmplacementDataHandlerBase)GameData.Get().AllDataHandlers[gameDataTypeID];
			int placed = DefenseGrid.DeserializeGridEmplacementsFromString(DefenseGrid.SerializeCurrentDefensesToString())
				.Count(e => e._PlacementDataHandlerID == gameDataTypeID);

			return new EmplacementUsageCount(emplacement.PlayersEmplacementProperties._Count, placed);
		}

		public void OnObstacleAdded(GridActor obstacle)
		{
			OnObstaclesChanged();
		}

		public void OnObstacleRemoved(GridActor obstacle)
		{
			OnObstaclesChanged();
		}

		#endregion // Methods -> Public

		#region Methods -> Private

		/// <summary>
		/// A tap on the ground deselects the emplacement whose info is shown.
		/// </summary>
		private void OnGroundClicked()
		{
			DefenseEditorEmplacementInfoScreen.Get().CloseScreen();
		}

		private void OnObstaclesChanged()
		{
			foreach (ObstacleDataHandler obstacle in GameData.Get().GetAllDataHandlersOfType<ObstacleDataHandler>().Values) {
				if (obstacle.IsObstacleCreated) {
					EmplacementUsageCount usage = GetDataHandlerWithUsageCount(obstacle.GameDataTypeID);
					OnEmplacementUsageChanged(obstacle.GameDataTypeID, usage._CurrentCount, usage._MaxCount);
				}
			}
		}

		#endregion // Methods -> Private

		#region Unity Methods

		/// <summary>
		/// The editor runs no mission: no clock, no gameplay screen, no mission analytics.
		/// </summary>
		protected override void Start()
		{
			if (ObstacleManager.Get() != null) {
				ObstacleManager.Get().AddListener(this);
			}
			if (GroundUIColliderDefenseEditor.Get() != null) {
				GroundUIColliderDefenseEditor.Get()._OnGroundColliderClicked += OnGroundClicked;
			}
		}

		private void OnDestroy()
		{
			if (ObstacleManager.Get() != null) {
				ObstacleManager.Get().RemoveListener(this);
			}
			if (GroundUIColliderDefenseEditor.Get() != null) {
				GroundUIColliderDefenseEditor.Get()._OnGroundColliderClicked -= OnGroundClicked;
			}
		}

		#endregion // Unity Methods
	}
}
