using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	/// <summary>
	/// The second progress bar over a building, for its own timed work (healing, creating covers,
	/// scout missions, emplacement upgrades). A subclass tells the progress and the remaining time
	/// and enables this component while there is work; the bar is shown only while enabled.
	/// </summary>
	[RequireComponent(typeof(HUDWorldSpaceAnchor))]
	public abstract class HUDBuildingSpecialProgressBarBase : MonoBehaviour
	{
		#region Constants -> Private

		private const string TAG = "HUDBuildingSpecialProgressBarBase: ";

		#endregion // Constants -> Private

		#region Fields -> Serialized

		[SerializeField]
		protected string _ProgressBarComponentID = "special_bar";

		[SerializeField]
		protected string _RemainingTimeTextComponentID = "special_time_remaining";

		[SerializeField]
		protected string _BarVisualRootID = "special_hud_root";

		#endregion // Fields -> Serialized

		#region Fields -> Private

		private ProgressBarHUDComponent _ProgressBar;
		private Text _RemainingTimeText;
		private Transform _BarVisualRoot;

		#endregion // Fields -> Private

		#region Methods -> Protected

		protected abstract float GetProgressBarRelativeProgress();

		protected abstract int GetRemainingTimeSeconds();

		#endregion // Methods -> Protected

		#region Unity Methods

		protected virtual void Start()
		{
			HUDWorldSpaceAnchor anchor = GetComponent<HUDWorldSpaceAnchor>();
			_ProgressBar = anchor.GetHudComponent<ProgressBarHUDComponent>(_ProgressBarComponentID);
			_RemainingTimeText = anchor.GetHudComponent<Text>(_RemainingTimeTextComponentID);
			_BarVisualRoot = anchor.GetHudComponent<Transform>(_BarVisualRootID);

			if (_BarVisualRoot == null || _RemainingTimeText == null || _ProgressBar == null) {
				Debug.LogError(TAG + gameObject.name + " has not initialized components on HUD, check HUD prefab");
			}

			ShowBar(enabled);
		}

		protected void OnEnable()
		{
			ShowBar(true);
		}

		protected void OnDisable()
		{
			ShowBar(false);
		}

		protected void Update()
		{
			_ProgressBar.SetRelativeProgress(GetProgressBarRelativeProgress());
			_RemainingTimeText.text = UnityGuiUtils.GetFormattedTimeString(GetRemainingTimeSeconds());
		}

		#endregion // Unity Methods

		#region Methods -> Private

		private void ShowBar(bool show)
		{
			if (_BarVisualRoot != null) {
				_BarVisualRoot.gameObject.SetActive(show);
			}
		}

		#endregion // Methods -> Private
	}
}
