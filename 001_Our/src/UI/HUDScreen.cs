/*
 * Keeps a single static HUDScreen that other HUD code reaches through Get. Get returns null until
 * the first HUDScreen's Awake has run.
 */
using Gamajun;


using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
    public class HUDScreen : BaseUnityUIScreen
    {
        private const string TAG = "HUDScreen: ";

        private static HUDScreen _Instance;

        //-------------------------------------------------------------------------
        // public constructors
        //-------------------------------------------------------------------------

        static HUDScreen()
        {
        }

        public static HUDScreen Get()
        {
            return _Instance;
        }

        //-------------------------------------------------------------------------
        // implementation: MonoBehaviour class interface
        //-------------------------------------------------------------------------

        protected override void Awake()
        {
            base.Awake();

            // Only the first instance to wake is registered. Any later one logs an error and
            // leaves the existing reference in place.
            if (_Instance == null)
            {
                _Instance = this;
            }
            else
            {
                Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);

                return;
            }
        }
	}
}
