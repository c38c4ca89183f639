/*
 * Holds only a static singleton: the first Awake stores itself for Get, and any later instance
 * logs an error and is never returned.
 */
using UnityEngine;
using Gamajun.Utility;

namespace Our
{
    public class MilitaryBaseDelegates : MonoBehaviour
    {
        private const string TAG = "MilitaryBaseDelegates: ";

        private static MilitaryBaseDelegates _Instance;

        public static MilitaryBaseDelegates Get()
        {
            return _Instance;
        }

        private void Awake()
        {
            if (_Instance == null)
            {
                _Instance = this;
            }
            else
            {
                Debug.LogError(TAG + "Instance already exists!");
                return;
            }
        }
    }
}
