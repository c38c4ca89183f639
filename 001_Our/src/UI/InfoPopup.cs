/*
 * A popup screen that fills an InfoPopupGuiDataBase component with data and aligns itself to an
 * indicator rect. OpenScreen with data checks the data's validity, sets it, mirrors the indicator
 * target onto the given rect, opens the base screen and sets the animator's open flag; the close
 * button only clears that flag. Components are resolved by ID in Awake, which must precede any
 * OpenScreen call, and the popup registers with InfoPopupManager in Start and unregisters in
 * OnDestroy.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class InfoPopup : BaseUnityUIScreen
	{
		#region Consts

		private const string TAG = "InfoPopup: ";

		#endregion
		
		#region Class

		/// <summary>
		/// Wraps the single animator bool that tracks whether the popup is shown;
		/// RegisterProperties adds it to the base controller.
		/// </summary>
		[Serializable]
		private class AnimatorController : GUIAnimatorControllerBase
		{
			#region Animation properties

			public GUIAnimatorBoolProperty _ScreenOpenState = new GUIAnimatorBoolProperty(string.Empty);

			#endregion

			#region Methods

			protected override void RegisterProperties()
			{
				AddProperty(_ScreenOpenState);
			}

			#endregion
		}
		#endregion
		
		#region Properties

		[SerializeField]
		[RequiredComponentIDAttribute(typeof(Animator), isRequired:true)]
		private string _AnimatorComponentID = "animator";

		[SerializeField]
		[RequiredComponentIDAttribute(typeof(Button), isRequired:true)]
		private string _CloseButtonComponentID = "close_button";
		
		[SerializeField]
		[RequiredComponentIDAttribute(typeof(RectTransform), isRequired:true)]
		private string _IndicatorTargetComponentID = "indicator_target";

		[SerializeField]
		[RequiredComponentIDAttribute(typeof(InfoPopupGuiDataBase), isRequired:true)]
		private string _BuildingInfoPopupGuiDataComponentID = "data_component";

		[NonSerialized]
		private Animator _Animator;
		[NonSerialized]
		private Button _CloseButton;
		[NonSerialized]
		private RectTransform _IndicatorTarget;

		[SerializeField]
		private AnimatorController _AnimatorController = new AnimatorController();
		private InfoPopupGuiDataBase _BuildingInfoPopupGuiData;
		
		[NonSerialized]
		private NewRequiredComponentsWithID _NewComponentsWithID;

		#endregion
		#region Methods

		protected NewRequiredComponentsWithID NewComponentsWithID
		{
			get
			{
				if(_NewComponentsWithID == null)
				{
					_NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
				}
				return _NewComponentsWithID;
			}
		}

		private void UpdateComponentsWithID()
		{
			_Animator = NewComponentsWithID.GetRegisteredComponent<Animator>(_AnimatorComponentID);
			_CloseButton = NewComponentsWithID.GetRegisteredComponent<Button>(_CloseButtonComponentID);
			_IndicatorTarget = NewComponentsWithID.GetRegisteredComponent<RectTransform>(_IndicatorTargetComponentID);
			_BuildingInfoPopupGuiData = NewComponentsWithID.GetRegisteredComponent<InfoPopupGuiDataBase>(_BuildingInfoPopupGuiDataComponentID);
		}

		/// <summary>
		/// Delegates to the data component, so the validity rules live there rather than in this
		/// screen.
		/// </summary>
		public bool CanSetData(InfoPopupGuiDataBase.DataBase popupData)
		{
			return _BuildingInfoPopupGuiData.CheckDataValidity(popupData);
		}

		/// <summary>
		/// Invalid data logs an error that includes the data's text and returns before anything is
		/// changed.
		/// </summary>
		public void OpenScreen(InfoPopupGuiDataBase.DataBase popupData, RectTransform indicatorRect)
		{
			if(!CanSetData(popupData))
			{
				Debug.LogError(TAG + "Cannot open building info popup with invalid data ({0}).".Format_(popupData), gameObject);
				return;
			}
			_BuildingInfoPopupGuiData.SetData(popupData);

			// Moves the popup's target rect to match the passed indicator rect.
			_IndicatorTarget.MirrorTransform(indicatorRect);
			
			base.OpenScreen();

			_AnimatorController._ScreenOpenState.SetValue(true);
			_BuildingInfoPopupGuiData.SetData(popupData);
		}

		#endregion

		#region MonoBehaviour

		/// <summary>
		/// Here base.Awake runs first and the components are resolved afterwards; the animator must
		/// be resolved before the controller is initialized, and the close listener is added once
		/// per instance.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			UpdateComponentsWithID();
			
			_AnimatorController.Initialize(_Animator);

			_CloseButton.onClick.AddListener(OnCloseButtonClicked);
		}

		protected void Start()
		{
			InfoPopupManager.Get().RegisterInfoPopup(this);
		}

		protected void OnDestroy()
		{
			base.OnDestroy();
			InfoPopupManager.Get().UnregisterInfoPopup(this);
		}

		#endregion
		
		#region Callbacks

		/// <summary>
		/// Closing only clears the animator flag; nothing here calls CloseScreen.
		/// </summary>
		private void OnCloseButtonClicked()
		{
			_AnimatorController._ScreenOpenState.SetValue(false);
		}

		#endregion
	}
}
