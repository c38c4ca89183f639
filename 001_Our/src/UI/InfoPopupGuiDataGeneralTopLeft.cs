/*
 * Top-left general info popup that, beyond the base layout, can show the hard-currency amount of
 * the player's pending level reward. Awake looks up the amount text and its root by ID, and
 * RebuildGUI shows or hides that root depending on a modifier on the popup data.
 */
namespace Our.UI {
using UnityEngine;
using UnityEngine.UI;

public class InfoPopupGuiDataGeneralTopLeft : InfoPopupGuiDataGeneral {
        private const string TAG = "InfoPopupGuiDataGeneralTopLeft: ";

        [RequiredComponentID(typeof(UnityEngine.UI.Text))]
        [SerializeField] protected string _NextLevelRewardAmmountID = "next_level_reward_ammount";
        private UnityEngine.UI.Text _NextLevelRewardAmmount;

        [RequiredComponentID(typeof(RectTransform))]
        [SerializeField] protected string _NextLevelRewardRootID = "next_level_reward_root";
        private RectTransform _NextLevelRewardRoot;

        /// <summary>
        /// Modifier name that GeneralData must carry for the next-level reward to be shown.
        /// </summary>
        protected string _ShowRewardModifier = "show_next_level_reward";

        protected void Awake()
        {
            base.Awake();
            _NextLevelRewardAmmount = NewComponentsWithID.GetRegisteredComponent<UnityEngine.UI.Text>(_NextLevelRewardAmmountID);
            _NextLevelRewardRoot = NewComponentsWithID.GetRegisteredComponent<RectTransform>(_NextLevelRewardRootID);
        }

        protected override void RebuildGUI()
        {
            base.RebuildGUI();

            GeneralData generalData = Data as GeneralData;

            // Data that is null or not a GeneralData takes the else branch, so the reward root is
            // hidden.
            if (generalData != null && generalData.HasModifier(_ShowRewardModifier))
            {
                // Only the hard-currency part of the pending reward is displayed.
                _NextLevelRewardAmmount.text = GameData.Get().PlayerDataHandler.GetPendingRewardForLevel()._HardCurrency.ToString();
                _NextLevelRewardRoot.gameObject.SetActive(true);
            }
            else
            {
                _NextLevelRewardRoot.gameObject.SetActive(false);
            }
        }
}
}
