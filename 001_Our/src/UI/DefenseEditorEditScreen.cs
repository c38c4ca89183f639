using System.Collections;
using UnityEngine;

namespace Our.UI
{
	/// <summary>
	/// The defense editor's palette: a spawn button for each emplacement the player has built,
	/// dragged from onto the defense grid. The buttons are made anew on every opening, so newly
	/// built emplacements show up, a frame after it: the saved layout, whose obstacles the obstacle
	/// buttons count, is loaded after the screen is opened.
	/// </summary>
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class DefenseEditorEditScreen : BaseUnityUIScreen
	{
		#region Constants -> Private

		private const string TAG = "DefenseEditorEditScreen: ";

		#endregion // Constants -> Private

		#region Fields -> Serialized

		[SerializeField]
		[RequiredComponentID(typeof(RectTransform))]
		protected string _ButtonsRootID = "ButtonsRoot";

		//! Button made for turrets, traps and power generators.
		[SerializeField]
		protected DefenseEditorSpawnButtonBase _EmplacementButtonPrefab;

		[SerializeField]
		protected DefenseEditorSpawnButtonObstacle _ObstacleButtonPrefab;

		#endregion // Fields -> Serialized

		#region Fields -> Private

		private static DefenseEditorEditScreen _Instance;

		#endregion // Fields -> Private

		#region Static Methods -> Public

		public static DefenseEditorEditScreen Get()
		{
			return _Instance;
		}

		#endregion // Static Methods -> Public

		#region Methods -> Protected

		protected override void OnBeginOpening()
		{
			base.OnBeginOpening();
			StartCoroutine(CreateButtons());
		}

		#endregion // Methods -> Protected

		#region Methods -> Private

		private IEnumerator CreateButtons()
		{
			yield return null;

			Transform buttonsRoot = _ComponentsWithID.GetRegisteredComponent<RectTransform>(_ButtonsRootID);
			foreach (Transform oldButton in buttonsRoot) {
				Destroy(oldButton.gameObject);
			}

			foreach (EmplacementDataHandlerBase emplacement in GameData.Get().GetAllDataHandlersOfType<EmplacementDataHandlerBase>().Values) {
				if (!emplacement.IsEmplacementCreated) {
					continue;
				}

				DefenseEditorSpawnButtonBase prefab = emplacement is ObstacleDataHandler ? _ObstacleButtonPrefab : _EmplacementButtonPrefab;
				DefenseEditorSpawnButtonBase button = Instantiate(prefab, buttonsRoot);
				button.name = emplacement.GameDataTypeID;
				button.gameObject.SetActive(true);
				button.SetButtonData(emplacement);
			}
		}

		#endregion // Methods -> Private

		#region Unity Methods

		protected override void Awake()
		{
			if (_Instance == null) {
				_Instance = this;
			}
			else {
				Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
				return;
			}

			base.Awake();
		}

		#endregion // Unity Methods
	}
}
