/*
 * Shows, next to each cover property, how far a candidate set of properties differs from the
 * cover's current one. A positive difference gets a plus sign and the positive color, a negative
 * one gets the negative color, and zero empties the label. The health and armor labels are
 * resolved in Awake; the command point label is resolved only when its ID is set and is skipped
 * otherwise. ClearPropertyChange empties the labels through the same formatter.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
    {
    [RequireComponent(typeof(NewRequiredComponentsWithID))]
    public class CoverPropertyChangeIndicatorUI : ScreenComponentBase
        {
        private const string
            TAG = "CoverPropertyChangeIndicatorUI: ";
        private const bool
            CheckForErrors = true;
        [AssetReferenceWithCreateButton]
        [SerializeField]
        private BuildingScreenData
            _BuildingScreenData;
        [RequiredComponentID(typeof(Text), true)]
        [SerializeField]
        protected string
            _MaxHealthValueChangeLabelComponentID = "max_health_value_change_label";

        [RequiredComponentID(typeof(Text), true)]
        [SerializeField]
        protected string
            _DamageReductionValueChangeLabelComponentID = "damage_reduction_value_change_label";

        /// <summary>
        /// Defaults to empty, so unless an ID is set in the inspector, the command point label is
        /// never looked up and stays null.
        /// </summary>
        [RequiredComponentID(typeof(Text), true)]
        [SerializeField]
        protected string
            _CommandPointsValueChangeTextComponentID = string.Empty;

        private Text
            _MaxHealthValueChangeLabel;
        private Text
            _DamageReductionValueChangeLabel;
        private Text
            _CommandPointsValueChangeText;

        private
        void
        UpdateComponentsWithID
            ()
            {
            _MaxHealthValueChangeLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_MaxHealthValueChangeLabelComponentID);
            _DamageReductionValueChangeLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_DamageReductionValueChangeLabelComponentID);
            if
                (!_CommandPointsValueChangeTextComponentID.IsEmptyOrNull())
                {
                _CommandPointsValueChangeText = NewComponentsWithID.GetRegisteredComponent<Text>(_CommandPointsValueChangeTextComponentID);
                }
            }

        /// <summary>
        /// Each difference is new minus current: max health 120 against 100 shows "+20", and armor
        /// 5 against 8 shows "-3". The integer differences are passed on as floats.
        /// </summary>
        public
        void
        ShowPropertyChange
            (
                CoverDataHandlerBase
                    coverDataHandler,
                CoverDataHandlerBase.CoverProperties
                    newLevelData
            )
            {
            var
                currentCoverProperties
                    = coverDataHandler.CurrentPlayerCoverProperties;
            FormatModifierProperty(newLevelData._MaxHealth - currentCoverProperties._MaxHealth, _MaxHealthValueChangeLabel);
            FormatModifierProperty(newLevelData._Armor - currentCoverProperties._Armor, _DamageReductionValueChangeLabel);
            if
                (_CommandPointsValueChangeText != null)
                {
                FormatModifierProperty(newLevelData._CommandPointsCost - currentCoverProperties._CommandPointsCost, _CommandPointsValueChangeText);
                }
            }

        public
        void
        ClearPropertyChange
            ()
            {
            // Zero takes the empty-text branch, so clearing leaves the label colors as they were.
            FormatModifierProperty(0.0f, _MaxHealthValueChangeLabel);
            FormatModifierProperty(0.0f, _DamageReductionValueChangeLabel);
            if
                (_CommandPointsValueChangeText != null)
                {
                FormatModifierProperty(0.0f, _CommandPointsValueChangeText);
                }
            }

        protected
        void
        FormatModifierProperty
            (
                float
                    propertyChange,
                Text
                    propertyChangeLabel
            )
            {
            // Zero changes only the text, not the color. The negative branch adds no sign of its
            // own, because the value already carries its minus.
            if
                (propertyChange == 0.0f)
                {
                propertyChangeLabel.text = string.Empty;
                }
            else if
                (propertyChange > 0.0f)
                {
                propertyChangeLabel.text = "+{0}".Format_(propertyChange);
                propertyChangeLabel.color = _BuildingScreenData._PositivePropertyValueChangeColor;
                }
            else if
                (propertyChange < 0.0f)
                {
                propertyChangeLabel.text = "{0}".Format_(propertyChange);
                propertyChangeLabel.color = _BuildingScreenData._NegativePropertyValueChangeColor;
                }
            }

        #region Unity Interface
        protected
        void
        Awake
            ()
            {
            // The labels are resolved here, so ShowPropertyChange and ClearPropertyChange depend
            // on Awake having run first.
            UpdateComponentsWithID();
            base.Awake();
            }
        #endregion
        }
    }
