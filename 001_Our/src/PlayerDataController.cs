/*
 * Keeps one scene-wide instance reachable through Get. When a debug menu exists, it adds cheat
 * buttons for player data, and it ticks every GameDataTimer once per frame.
 */
using UnityEngine;

namespace Our
{
	public class PlayerDataController : MonoBehaviour
	{
        private static PlayerDataController _Instance;

        public static PlayerDataController Get()
        {
            return _Instance;
        }

        private const string TAG = "PlayerDataController: ";

        protected void Awake()
        {
            // The first instance to wake becomes the shared one. A later instance only logs an
            // error and leaves the existing reference in place, so Get keeps returning the first.
            if ( _Instance == null )
            {
                _Instance = this;
            }
            else
            {
                Debug.LogError( TAG + "Instance already exists on GameObject: " + gameObject.name );
                return;
            }
        }

        protected void Start()
        {
            DebugMenu debugMenu = DebugMenu.Get();
            if ( debugMenu == null )
            {
                return;
            }

            // Each button looks up GameData when pressed, not now, so it acts on whatever player
            // data is current at click time.
            debugMenu.AddGroup( "Cheats" ).AddButton( "Add Experience", () =>
                {
                    GameData.Get().PlayerDataHandler.AddDebugExperience( 20 );
                } );

            DebugMenuGroup currenyGroup = debugMenu.AddGroup( "Cheats" ).AddGroup( "Currency" );
            currenyGroup.AddButton( "Add Coins", () =>
                {
                    GameData.Get().PlayerDataHandler.AddCoins( 1000 );
                } );
            currenyGroup.AddButton( "Add Gems", () =>
                {
                    GameData.Get().PlayerDataHandler.AddHardCurrency( 100 );
                } );
            currenyGroup.AddButton( "Add Junk", () =>
                {
                    GameData.Get().PlayerDataHandler.AddResources( 1000 );
                } );
        }

        protected void Update()
        {
            // Runs once per frame, so timers are not advanced while this component is disabled.
            GameDataTimer.UpdateAllTimers();
        }
	}
}
