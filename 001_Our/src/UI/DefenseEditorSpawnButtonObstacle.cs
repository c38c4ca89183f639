/*
 * Drives one defense-editor spawn button for an obstacle. SetButtonData fills in the cost, the
 * icon and the remaining count from the obstacle's data. After that, two controller events keep
 * the button enabled or disabled: changed command points and changed emplacement usage. A usage
 * change that leaves room re-runs the command-point check, so whichever limit is tighter decides.
 * Spawning creates the obstacle with its GridActor disabled, and placing it enables the actor
 * again.
 */
namespace Our.UI
{
	using UnityEngine;
	using UnityEngine.UI;



	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class DefenseEditorSpawnButtonObstacle : DefenseEditorSpawnButtonBase
	{
		private const string TAG = "DefenseEditorSpawnButtonObstacle: ";

		[RequiredComponentID(typeof(Text))]
		[SerializeField]
		protected string _CPTextID = "CPText";

		[SerializeField]
		[RequiredComponentID(typeof(Image))]
		protected string _CPIconID = "CPIcon";

		[SerializeField, RequiredComponentID(typeof(Image))]
		protected string _UnitIconID = "UnitIcon";

		[SerializeField, RequiredComponentID(typeof(Text))]
		protected string _CountTextID = "CountText";
		private Text _CountText;

		[SerializeField]
		[RequiredComponentID(typeof(Image))]
		protected string _CountIconID = "CountIcon";
		private Image _CountIcon;


		/// <summary>
		/// Looked up on every access; the RequireComponent attribute keeps the component on this
		/// GameObject.
		/// </summary>
		private NewRequiredComponentsWithID IDComponent
		{
			get
			{
				return this.GetComponent<NewRequiredComponentsWithID>();
			}
		}

		/// <summary>
		/// Casts the base button data, so SetButtonData must have been given an
		/// ObstacleDataHandler.
		/// </summary>
		private ObstacleDataHandler ButtonData
		{
			get
			{
				return (ObstacleDataHandler)this._ButtonData;
			}
		}


		/// <summary>
		/// Seeds the available points from the controller and subscribes to both events. OnDestroy
		/// removes the same two handlers, and the pairing must be kept so the controller holds no
		/// handler of a destroyed button.
		/// </summary>
		protected override void Start()
		{
			CombatSceneController controller = CombatSceneController.Get();
			if (controller != null)
			{
				_AvailableCommandPoints = (int)controller.CurrentCommandPoints;
				controller.OnCommandPointsChanged += this.OnCommandPointsChanged;
			}

			DefenseEditorController editorController = CombatSceneController.Get() as DefenseEditorController;
			if (editorController != null)
			{
				editorController.OnEmplacementUsageChanged +=  this.OnEmplacementUsageCountChanged;
			}
		}

		protected override void OnDestroy()
		{
			CombatSceneController controller = CombatSceneController.Get();
			if (controller != null)
			{
				controller.OnCommandPointsChanged -= this.OnCommandPointsChanged;
			}

			DefenseEditorController editorController = CombatSceneController.Get() as DefenseEditorController;
			if (editorController != null)
			{
				editorController.OnEmplacementUsageChanged -= this.OnEmplacementUsageCountChanged;
			}
		}

		public override void SetButtonData(GameDataHandlerBase buttonData)
		{
			base.SetButtonData(buttonData);

			// Runs the command-point check first, so the button starts in the right state before
			// any points event arrives.
			this.OnCommandPointsChanged(CombatSceneController.Get());

			// assign text and icons
			Text text = IDComponent.GetRegisteredComponent<Text>(_CPTextID);
			text.text = this.ButtonData.PlayersObstacleProperties._CommandPointsCost.ToString();

			Image artwork = IDComponent.GetRegisteredComponent<Image>(_UnitIconID); 
			SpriteToImageLoader.Get().Load(artwork, this.ButtonData.Icon);

			Image iconCP = IDComponent.GetRegisteredComponent<Image>(_CPIconID);

			this._CountText = IDComponent.GetRegisteredComponent<Text>(_CountTextID);
			this._CountText.text = this.ButtonData.PlayersObstacleProperties._Count.ToString();

			this._CountIcon = IDComponent.GetRegisteredComponent<Image>(_CountIconID);

			// Hide the count icon if the count is 0 and the command point icon if its cost is 0
			if (this.ButtonData.PlayersObstacleProperties._Count == 0)
			{
				this._CountIcon.gameObject.SetActive(false);
			}

			if (this.ButtonData.PlayersObstacleProperties._CommandPointsCost == 0)
			{
				iconCP.gameObject.SetActive(false);
			}

			DefenseEditorController editorController = CombatSceneController.Get() as DefenseEditorController;
			if (editorController != null)
			{
				// Feeds the current usage for this obstacle type through the same handler the
				// event uses, so a button set up after some placements shows the right remaining
				// count.
				EmplacementUsageCount usageCount = editorController.GetDataHandlerWithUsageCount(this.ButtonData.GameDataTypeID);
				this.OnEmplacementUsageCountChanged(this.ButtonData.GameDataTypeID, usageCount._CurrentCount, usageCount._MaxCount);
			}
		}

		protected override bool CheckObjectOnGridPlacement(GameObject o)
		{
			GridActor gridActor = this.GetRequiredComponent(o);

			// Checks placement at the position the object currently has.
			return GridUtils.CheckPlacement(gridActor, gridActor.transform.position, true);
		}


		protected override void OnCommandPointsChanged(CombatSceneController csc)
		{
			// Nothing changes until the button data reports its emplacement as created.
			if (this.ButtonData.IsEmplacementCreated == false)
			{
				return;
			}

			// we only deal with CP if we haven't placed it yet
			if (this.ButtonData.PlayersEmplacementProperties._Count > 0)
				return;

			base.OnCommandPointsChanged(csc);

			// After the base handler runs, the button is disabled when the cost exceeds the
			// available points. With 5 points and a cost of 8 it is greyed out; with exactly 8 it
			// stays enabled.
			if (this._AvailableCommandPoints < this.ButtonData.PlayersEmplacementProperties._CommandPointsCost)
			{
				Image unitIcon = IDComponent.GetRegisteredComponent<Image>(_UnitIconID);
				this.DisableImage(unitIcon);
				this.DisableButton();
			}
			else
			{
				Image unitIcon = IDComponent.GetRegisteredComponent<Image>(_UnitIconID);
				this.EnableImage(unitIcon);
				this.EnableButton();
			}
		}

		protected void OnEmplacementUsageCountChanged(string gameDataTypeID, int currentCount, int maxCount)
		{
			// Usage events for other obstacle types are ignored.
			if (gameDataTypeID != this.ButtonData.GameDataTypeID)
				return;

			// Shows the places left: a max of 3 with 1 used shows 2.
			this._CountText.text = (maxCount - currentCount).ToString();

			// Only an exact match of current and max disables the button here.
			if (currentCount == maxCount)
			{
				Image unitIcon = IDComponent.GetRegisteredComponent<Image>(_UnitIconID);
				this.DisableImage(unitIcon);
				this.DisableButton();
			}
			else
			{
				Image unitIcon = IDComponent.GetRegisteredComponent<Image>(_UnitIconID);
				this.EnableImage(unitIcon);
				this.EnableButton();
				// Enabling above would override a lack of command points, so the point check runs
				// again and may disable the button.
				this.OnCommandPointsChanged(CombatSceneController.Get());
			}
		}


		protected override bool PlaceObjectOnGrid(GameObject o)
		{
			GridActor gridActor = this.GetRequiredComponent(o);
			// Re-enables the actor that InstantiateObject disabled and reports success without
			// further checks.
			gridActor.enabled = true;

			return true;
		}

		protected override GameObject InstantiateObject(GameDataHandlerBase handler)
		{
			ObstacleDataHandler handlerAsObstacle = (ObstacleDataHandler)handler;
			if (handlerAsObstacle == null)
			{
				Debug.LogError("DefenseEditorSpawnButtonObstacle: Wrong game data provided to button: " + this.gameObject.name);
			}

			GridActor gridActor = ObstacleManager.SpawnObstacle(handlerAsObstacle);
			// Stays disabled until PlaceObjectOnGrid enables it.
			gridActor.enabled = false;

			return gridActor.gameObject;
		}

		private GridActor GetRequiredComponent(GameObject o)
		{
			// Logs an error and returns null when the object has no GridActor.
			GridActor actor = o.GetComponent<GridActor>();
			if (actor == null)
			{
				Debug.LogError("DefenseEditorSpawnButtonObstacle: GridActor component not found on object: " + o.name);
			}
			return actor;
		}
	}
}
