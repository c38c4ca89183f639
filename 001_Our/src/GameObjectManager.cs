using System.Collections.Generic;
using UnityEngine;

namespace Quanolix.Utility
{
	/// <summary>
	/// A scene's registry of one kind of object, reached through the manager's Get(). At Start it
	/// registers the objects of the scene that carry its GameObjectTag (none when the tag is empty).
	/// </summary>
	public class GameObjectManager<TObject, TManager> : MonoBehaviour
		where TObject : Component
		where TManager : GameObjectManager<TObject, TManager>
	{
		private static TManager _Instance;

		private readonly List<TObject> _ObjectList = new List<TObject>();

		#region Properties
		protected List<TObject> ObjectList
		{
			get { return _ObjectList; }
		}

		protected string GameObjectTag { get; set; }
		#endregion

		public static TManager Get()
		{
			return _Instance;
		}

		protected virtual string TAG()
		{
			return typeof(TManager).Name + ": ";
		}

		#region Init/Destroy
		protected virtual void Awake()
		{
			if (_Instance == null)
			{
				_Instance = (TManager)this;
			}
			else
			{
				Debug.LogError(TAG() + "Instance already exists on GameObject: " + gameObject.name);
			}
		}

		protected virtual void Start()
		{
			if (string.IsNullOrEmpty(GameObjectTag))
			{
				return;
			}

			foreach (TObject tagged in FindObjectsOfType<TObject>())
			{
				if (tagged.CompareTag(GameObjectTag))
				{
					Register(tagged);
				}
			}
		}
		#endregion

		#region Functions
		public virtual bool Register(TObject obj)
		{
			if (obj == null || _ObjectList.Contains(obj))
			{
				return false;
			}

			_ObjectList.Add(obj);
			return true;
		}

		public virtual bool Unregister(TObject obj)
		{
			return _ObjectList.Remove(obj);
		}
		#endregion
	}
}
