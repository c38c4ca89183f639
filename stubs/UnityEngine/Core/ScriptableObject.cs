// Stand-in for Unity's engine (UnityEngine.ScriptableObject): a data asset; OnEnable runs when it is created.
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			Serialized.InitDefaults(so);
			Engine.InitScriptableObject(so);
			return so;
		}

		internal override void DestroyNow()
		{
			if (_Destroyed) return;
			Engine.CallMessage(this, "OnDisable");
			Engine.CallMessage(this, "OnDestroy");
			_Destroyed = true;
			Engine._ScriptableObjects.RemoveAll(x => ReferenceEquals(x, this));
		}
	}
}
