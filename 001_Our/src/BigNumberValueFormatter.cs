/*
 * A scene-wide singleton that formats integers through a serialized IntegerValueUIFormatter. Get
 * returns the first instance whose Awake has run and is null before that; a later instance only
 * logs an error.
 */
using UnityEngine;

namespace Our
{
	public class BigNumberValueFormatter : MonoBehaviour 
	{
		static BigNumberValueFormatter _Instance = null;

		[SerializeField]
		IntegerValueUIFormatter _Config = new IntegerValueUIFormatter();

        const string TAG = "BigNumberValueFormatter: ";

		public static BigNumberValueFormatter Get()
		{
			return _Instance;
		}

		public string Format(int value)
		{
			return _Config.Format(value);
		}

		protected void Awake()
		{
			if(_Instance == null)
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
