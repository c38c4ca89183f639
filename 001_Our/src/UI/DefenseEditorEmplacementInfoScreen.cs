/*
 * A single info panel for a defense emplacement. One OpenScreen overload exists for each of power
 * generators, turrets and traps. Each overload writes level, health, damage, energy and name into
 * registered Text components, moves the panel to the left or right anchor, and then calls the
 * parameterless OpenScreen. That call opens the base screen and binds the close button. Closing
 * unbinds the button and then closes the screen. The first instance to wake is the one Get
 * returns.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using UnityEngine.EventSystems;

namespace Our.UI
{
    [RequireComponent( typeof( NewRequiredComponentsWithID ) )]
    public class DefenseEditorEmplacementInfoScreen : BaseUnityUIScreen
    {
        private const string TAG = "DefenseEditorEmplacementInfoScreen: ";

        /// <summary>
        /// Set by the first Awake and never cleared, so Get returns null before any instance has
        /// woken.
        /// </summary>
        private static DefenseEditorEmplacementInfoScreen _Instance;

        [SerializeField]
        [RequiredComponentID( typeof( Text ) )]
        protected string _LevelID = "info_level";

        [SerializeField]
        [RequiredComponentID( typeof( Text ) )]
        protected string _HealthID = "info_health";

        [SerializeField]
        [RequiredComponentID( typeof( Text ) )]
        protected string _DamageID = "info_damage";

        [SerializeField]
        [RequiredComponentID( typeof( Text ) )]
        protected string _EnergyID = "info_energy";

        [SerializeField]
        [RequiredComponentID( typeof( Text ) )]
        protected string _NameID = "info_name";

        [SerializeField]
        [RequiredComponentID( typeof( RectTransform ) )]
        protected string _ContentRoot = "content_root";

        [SerializeField]
        [RequiredComponentID( typeof( RectTransform ) )]
        protected string _LeftAnchor = "left_anchor";

        [SerializeField]
        [RequiredComponentID( typeof( RectTransform ) )]
        protected string _RightAnchor = "right_anchor";

        [SerializeField]
        [RequiredComponentID( typeof( Button ) )]
        protected string _CloseScreenButton = "close_screen_button";

        public static DefenseEditorEmplacementInfoScreen Get()
        {
            return _Instance;
        }

        protected override void Awake()
        {
           
            if ( _Instance == null )
            {
                _Instance = this;
            }
            else
            {
                // A later instance logs an error and returns early, so base.Awake never runs for
                // it.
                Debug.LogError( TAG + "Instance already exists on GameObject: " + this.gameObject.name );
                return;
            }

            base.Awake();
        }

        public override void OpenScreen()
        {
            base.OpenScreen();
            // The close button is bound each time the screen opens, and unbound in
            // OnCloseButtonClicked.
            UnityGuiUtils.BindButton( this, _CloseScreenButton, OnCloseButtonClicked );
        }
        
        public void OpenScreen( PowerGeneratorDataHandlerBase generatorData, bool rightSidePosition )
        {
            UpdateTextComponent( _LevelID, generatorData.PlayersPowerGeneratorProperties._Level.ToString() );
            UpdateTextComponent( _HealthID, generatorData.PlayersPowerGeneratorProperties._Health.ToString() );
            // "--" marks a value that does not apply, such as damage for generators and energy for
            // traps.
            UpdateTextComponent( _DamageID, "--" );
            // A generator shows the power it supplies, for example "+ 5".
            UpdateTextComponent( _EnergyID, "+ " + generatorData.PlayersPowerGeneratorProperties._Power );
            UpdateTextComponent( _NameID, generatorData.PowerGeneratorName );
            UpdateTransformToMatchAnchor( rightSidePosition );
            OpenScreen();
        }

        public void OpenScreen( TurretDataHandlerBase turretData, int availableEnergy, bool rightSidePosition )
        {
            UpdateTextComponent( _LevelID, turretData.PlayersTurretProperties._Level.ToString() );
            UpdateTextComponent( _HealthID, turretData.PlayersTurretProperties._Health.ToString() );
            UpdateTextComponent( _DamageID, turretData.PlayersTurretProperties._Damage.ToString() );
            // A turret shows available over required power. For example, 5 available and 8
            // required gives "5 / 8".
            UpdateTextComponent( _EnergyID, string.Empty + availableEnergy + " / " + turretData.PlayersTurretProperties._RequiredPowerLevel );
            UpdateTextComponent( _NameID, turretData.TurretName );
            // The text is filled and the panel positioned before OpenScreen, so the panel is
            // placed and showing the new values when it opens.
            UpdateTransformToMatchAnchor( rightSidePosition );
            OpenScreen();
        }

        public void OpenScreen( TrapDataHandlerBase trapData, bool rightSidePosition )
        {
            UpdateTextComponent( _LevelID, trapData.PlayersTrapProperties._Level.ToString() );
            UpdateTextComponent( _HealthID, trapData.PlayersTrapProperties._Health.ToString() );
            UpdateTextComponent( _DamageID, trapData.PlayersTrapProperties._Damage.ToString() );
            UpdateTextComponent( _EnergyID, "--" );
            UpdateTextComponent( _NameID, trapData.TrapName );
            UpdateTransformToMatchAnchor( rightSidePosition );
            OpenScreen();

        }

        private void UpdateTransformToMatchAnchor( bool rightSide )
        {
            RectTransform anchorTransform = null;
            if( rightSide )
            {
                anchorTransform = this.GetRegisteredComponent<RectTransform>( _RightAnchor );
            }
            else
            {
                anchorTransform = this.GetRegisteredComponent<RectTransform>( _LeftAnchor );
            }
            // The left or right anchor's RectTransform is passed to CopyTransformFrom on this
            // panel's transform.
            this.transform.CopyTransformFrom( anchorTransform );
        }

        private void OnCloseButtonClicked()
        {
            UnityGuiUtils.UnBindButton( this, _CloseScreenButton );
            CloseScreen();
        }

        private void UpdateTextComponent( string ID, string text )
        {
            // Looks up the registered Text by its ID on every call, then replaces the whole
            // string.
            Text textComponent = this.GetRegisteredComponent<Text>( ID );
            textComponent.text = text;
        }
    }
}
