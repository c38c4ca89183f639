/*
 * Shows how much of the hospital's healing capacity is still free, as two numbers, a fill image
 * and an animator int parameter. Components are resolved by ID in Awake, and the animator wrapper
 * is bound after that lookup. While the screen is visible it listens to four hospital events:
 * level change, heal start, heal finish and premium slot unlock. Each one simply recomputes
 * everything.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	public class BuildingScreenHospitalCapacityIndicator : ScreenComponentBase
	{
		/// <summary>
		/// Wraps the animator so the free capacity is written into its capacity int parameter.
		/// </summary>
		[System.Serializable]
		class AnimatorController : GUIAnimatorControllerBase
		{
			public GUIAnimatorIntProperty _Capacity = new GUIAnimatorIntProperty("capacity");

			protected override void RegisterProperties()
			{
				AddProperty(_Capacity);
			}
		}

		const string TAG = "BuildingScreenHospitalCapacityIndicator: ";

		/// <summary>
		/// Each ID names a registered component of the stated type and is resolved in
		/// UpdateComponentsWithID.
		/// </summary>
		[SerializeField] [RequiredComponentID(typeof(Animator))] string _AnimatorComponentID = "capacity_animator";
		[SerializeField] [RequiredComponentID(typeof(Text))] string _CapacityTextComponentID = "capacity_text";
		[SerializeField] [RequiredComponentID(typeof(Text))] string _MaxCapacityTextComponentID = "max_capacity_text";
		[SerializeField] [RequiredComponentID(typeof(Image))] string _CapacityIndicatorProgressImageComponentID = "capacity_indicator_progress_image";

		Animator _Animator;
		Text _CapacityText;
		Text _MaxCapacityText;
		Image _CapacityIndicatorProgressImage;

		[SerializeField] AnimatorController _AnimatorController = new AnimatorController();

		void UpdateComponentsWithID()
		{
			_Animator = NewComponentsWithID.GetRegisteredComponent<Animator>(_AnimatorComponentID);
			_CapacityText = NewComponentsWithID.GetRegisteredComponent<Text>(_CapacityTextComponentID);
			_MaxCapacityText = NewComponentsWithID.GetRegisteredComponent<Text>(_MaxCapacityTextComponentID);
			_CapacityIndicatorProgressImage = NewComponentsWithID.GetRegisteredComponent<Image>(_CapacityIndicatorProgressImageComponentID);
		}

		protected HospitalBuildingDataHandler HospitalBuildingData
		{
			get { return GameData.Get().HospitalDataHandler; }
		}

		protected void Awake()
		{
			UpdateComponentsWithID();

			base.Awake();

			// Needs _Animator, so it must come after the component lookup above.
			_AnimatorController.Initialize(_Animator);
		}

		protected override void OnScreenBecameVisible()
		{
			base.OnScreenBecameVisible();

			HospitalBuildingData._OnBuildingLevelChanged += OnBuildingLevelChanged;
			HospitalBuildingData._OnSoldierStartHealing += OnSoldierStartHealing;
			HospitalBuildingData._OnSoldierFinishedHealing += OnSoldierFinishedHealing;
			HospitalBuildingData.HealingSlotsDataHandler._OnUnlockedPremiumSlotsChanged += OnUnlockedPremiumSlotsChanged;

			UpdateCapacityGUI();
		}

		/// <summary>
		/// Removes exactly the four handlers added on becoming visible, so repeated show and hide
		/// cycles don't stack subscriptions.
		/// </summary>
		protected override void OnScreenBecameInvisible()
		{
			base.OnScreenBecameInvisible();

			HospitalBuildingData._OnBuildingLevelChanged -= OnBuildingLevelChanged;
			HospitalBuildingData._OnSoldierStartHealing -= OnSoldierStartHealing;
			HospitalBuildingData._OnSoldierFinishedHealing -= OnSoldierFinishedHealing;
			HospitalBuildingData.HealingSlotsDataHandler._OnUnlockedPremiumSlotsChanged -= OnUnlockedPremiumSlotsChanged;
		}

		/// <summary>
		/// Free capacity is total capacity minus the healed-soldiers count: capacity 5 with 2 such
		/// soldiers shows 3 and 5, with a fill of 3/5 = 0.6. The float casts keep the division from
		/// truncating to 0.
		/// </summary>
		void UpdateCapacityGUI()
		{
			int currentCapacity = HospitalBuildingData.CurrentHealCapacity;
			int availableCapacity = currentCapacity - HospitalBuildingData.CalcHealedSoldiersCount();

			_CapacityText.text = availableCapacity.ToString();
			_MaxCapacityText.text = currentCapacity.ToString();
			_CapacityIndicatorProgressImage.fillAmount = (float)availableCapacity/(float)currentCapacity;

			_AnimatorController._Capacity.SetValue(availableCapacity);
		}

		void OnBuildingLevelChanged(string buildingName, int newBuildingLevel, int oldBuildingLevel)
		{
			UpdateCapacityGUI();
		}

		void OnSoldierStartHealing(int bedIndex, string soldierGameDataTypeID)
		{
			UpdateCapacityGUI();
		}

		void OnSoldierFinishedHealing(int bedIndex, string soldierGameDataTypeID)
		{
			UpdateCapacityGUI();
		}
	
		void OnUnlockedPremiumSlotsChanged()
		{
			UpdateCapacityGUI();
		}
	}
}
