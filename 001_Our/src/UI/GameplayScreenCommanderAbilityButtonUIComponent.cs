/*
 * HUD button for a commander special ability: SetSpecialAbilityPrefab reads cost, recharge time,
 * icon and grid range from the ability prefab, and the button's image fill shows recharge
 * progress. A press is accepted only when the ability is fully recharged and affordable. While
 * held, each frame projects the touch onto the ground plane, picks the closest grid cell and
 * visualizes the cells in range. Releasing executes a new instance of the prefab on those cells,
 * deducts command points and restarts the cooldown, and the combat controller's GUI placing flag
 * is set for the duration of the press.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

namespace Our.UI
{
public class GameplayScreenCommanderAbilityButtonUIComponent : ButtonCallbackHUDComponent
{
	private const string TAG = "GameplayScreenCommanderAbilityButtonUIComponent: ";
	
	[HideInInspector]
	public Sprite _Icon = null;
	[HideInInspector]
	public int _CommandPointsCost = 0;
	[HideInInspector]
	public float _Cooldown = 0;
	
	[SerializeField]
	protected UnityEngine.UI.Image	_BackgroundIcon = null;
	[SerializeField]
	protected UnityEngine.UI.Text	_CPCostText = null;
	
	protected Vector2 _GridRange;
	protected GameObject _AbilityPrefab = null;
	
	protected CommanderSpecialAbilityBase _Ability = null;
	
	protected GridCell _LastCenterCell = null;
	protected bool _Pressed = false;
	protected float _LastSpawnTime = 0.0f;
	
	protected List<GridCell> _CurrentCellsInRange = new List<GridCell>();
	protected Vector2 _LastTouchPos = Vector2.zero;
	
	private GridVisualizationLayerCommanderAbility _CachedGridAbilityVisualizations;
	
	/// <summary>
	/// Starts at -1 so the first Update always writes the fill amount, since the relative cooldown
	/// is never negative.
	/// </summary>
	private float _LastRelCooldown = -1.0f;
	
	void Start () {
		_CachedGridAbilityVisualizations = Grid.GetActiveGrid().GetComponent<GridVisualizationLayerCommanderAbility>();
	}
	
	void Update()
	{
		UpdateColdownVisuals();
		
		if(_Pressed)
		{
			UpdateAbilityPlacement();
		}
	}
	
	private void UpdateColdownVisuals () {
		
		if (GetRelativeCooldown() != _LastRelCooldown)
		{
			_LastRelCooldown = GetRelativeCooldown();
			GetComponent<UnityEngine.UI.Image>().fillAmount = _LastRelCooldown;
		}
	}
	
	private float GetRelativeCooldown() {
		
		// An unaffordable ability reports zero, so the button shows empty and OnPointerDown
		// rejects the press.
		if (CombatSceneController.Get () != null && CombatSceneController.Get().CurrentCommandPoints < _CommandPointsCost)
			return 0.0f;
		
		// For example, a cooldown of 10 with the last spawn at 20 gives 0.5 at time 25, and the
		// value is clamped to 1 once the ability has fully recharged.
		float relCooldown = Mathf.Clamp01( (Time.timeSinceLevelLoad - _LastSpawnTime) / _Cooldown);
		return relCooldown;
	}
	
	public void SetSpecialAbilityPrefab(GameObject prefab)
	{
		if (prefab == null)
		{
			Debug.LogError(TAG + "SpecialAbilityPrefab is null!");
		}
		
		_AbilityPrefab = prefab;
		
		CommanderSpecialAbilityBase cachedAbility = _AbilityPrefab.GetComponent<CommanderSpecialAbilityBase>();
		if (cachedAbility != null)
		{
			_Cooldown = cachedAbility.CommanderAbilityProperties._RechargeTime;
			_CommandPointsCost = cachedAbility.CommanderAbilityProperties._CommandPointsCost;
			_Icon = cachedAbility.CommanderAbilityDataHandler.AbilityIcon;
			_GridRange = new Vector2(cachedAbility.CommanderAbilityProperties._AbilityRangeX,
			                         cachedAbility.CommanderAbilityProperties._AbilityRangeY);
		}
		
		// With cooldowns disabled in the debug manager, the recharge time becomes one second.
		if(!DebugManager.Get().CooldownsEnabled)
		{
			_Cooldown = 1.0f;
			
		}
		
		// Placing the last spawn one cooldown in the past makes the ability ready at once, giving
		// a relative cooldown of 1 at level load.
		_LastSpawnTime = -_Cooldown;
		
		if (_Icon == null)
		{
			Debug.LogError(TAG + "HUDIcon is NULL on prefab:" + _AbilityPrefab.name);
		}
		UnityEngine.UI.Image button = GetComponent<UnityEngine.UI.Image>();
		button.overrideSprite = _Icon;
		
		_BackgroundIcon.overrideSprite = _Icon;
		_CPCostText.text = string.Empty + _CommandPointsCost;
	}
	
	public override void OnPointerDown(PointerEventData data)
	{
		// Presses are ignored until the ability is fully recharged, so drag and release also do
		// nothing for that touch.
		if (GetRelativeCooldown () < 1.0f)
			return;
				
		_Pressed = true;
		base.OnPointerDown(data);
		_LastTouchPos = data.position;
		
		CombatSceneController cachedSceneControlerInstance = CombatSceneController.Get ();
		cachedSceneControlerInstance.SetGUIPlacing(true);
	}
	
	public override void OnDrag(PointerEventData data)
	{
		if (!_Pressed) {
			return;
		}
		
		base.OnDrag(data);
		_LastTouchPos = data.position;
	}
	
	public override void OnPointerUp(PointerEventData data)
	{
		if (!_Pressed) {
			return;
		}

		_Pressed = false;
		base.OnPointerUp(data);
		
		// Placement is refreshed with the final touch position before the ability executes.
		UpdateAbilityPlacement();
		ExecuteAbility();
		
		FinishPlacing();
	}

	private void FinishPlacing () {
		CombatSceneController cachedSceneControlerInstance = CombatSceneController.Get ();
		cachedSceneControlerInstance.DecreaseCommandPoints(_CommandPointsCost);
		cachedSceneControlerInstance.SetGUIPlacing(false);
		
		_CachedGridAbilityVisualizations.StopAbilityVisualization( );
		_LastCenterCell= null;
		_CurrentCellsInRange.Clear();
		
		_LastSpawnTime = Time.timeSinceLevelLoad;
	}
	
	protected void ExecuteAbility()
	{
		// With no cells in range nothing is spawned, while FinishPlacing still deducts the cost
		// and restarts the cooldown.
		if (_CurrentCellsInRange.Count > 0) {
			GameObject abilityInstanceGO = GameObject.Instantiate(_AbilityPrefab) as GameObject;
			CommanderSpecialAbilityBase	specialAbility = abilityInstanceGO.GetComponent<CommanderSpecialAbilityBase>();
			
			specialAbility.Execute(_CurrentCellsInRange);
		}
	}
	
	protected void UpdateAbilityPlacement()
	{	
		Grid currentGridInstance = Grid.GetActiveGrid ();
		
		Vector3 projectedWorldPos = GetProjectedGridPosition(_LastTouchPos);
		
		GridCell closestCell = currentGridInstance.GetClosestCell(projectedWorldPos);
		
		// The cells in range and their visualization are recomputed only when the center cell
		// changes, not on every frame.
		if (closestCell != _LastCenterCell) {
			_LastCenterCell = closestCell;
			
			_CurrentCellsInRange = currentGridInstance.GetCellsInRange (_LastCenterCell, (int)_GridRange.x, (int)_GridRange.y);

			_CachedGridAbilityVisualizations.StopAbilityVisualization();
			_CachedGridAbilityVisualizations.StartAbilityVisualization (_CurrentCellsInRange, _Icon);
		}
	}
	
	protected Vector3 GetProjectedGridPosition(Vector2 cursorPos)
	{
		Vector3	position = Vector3.zero;
		Quaternion rotation = Quaternion.identity;
		
		// The raycast is restricted to the GroundPlane layer through a single-bit mask.
		int layerMask = 1<<LayerMask.NameToLayer("GroundPlane");
		RaycastUtils.TranslateCursorPositionToWorld( Camera.main, layerMask, cursorPos, out position, out rotation);
		
		return position;
	}
}
}
