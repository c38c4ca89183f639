using UnityEngine;
using System;

namespace Our
{
	/// <summary>
	/// This is a class template for normal c# classes that are not MonoBehaviours.
	/// </summary>
	public class ClassTemplate
	{
		private const string TAG = "ClassTemplate: ";
	}
		
	/// <summary>
	/// This is a regular MonoBehavior class template
	/// </summary>
	public class MonoBehaviourTemplate :  MonoBehaviour
	{
		private const string TAG = "MonoBehaviourTemplate: ";
		
		private void Awake()
		{
			
		}

		private void Start()
		{
		
		}
		
		private void Update()
		{
		
		}

		private void OnDestroy()
		{
			
		}
	}

	/// <summary>
	/// This is essentially the Singleton class template with some slight modifications.
	/// </summary>
	public class PersistentMonoBehaviourTemplate : MonoBehaviour
	{
	    private const string TAG = "PersistentMonoBehaviourTemplate: ";

	    private static PersistentMonoBehaviourTemplate _Instance = null; //static reference to Singelton.

	    public static PersistentMonoBehaviourTemplate Get()
	    {
	        return _Instance;
	    }

	    void Awake()
	    {
	        if (_Instance == null)
	        {
	            _Instance = this;
	            DontDestroyOnLoad(gameObject);
	        }
	        else
	        {
	            Debug.Log("PersistentMonoBehaviourTemplate: Object alredy exists in scene. Destroying duplicate: " + gameObject.name);
	            // The duplicate is destroyed at once, so only the first instance survives scene
	            // loads through DontDestroyOnLoad.
	            DestroyImmediate(gameObject);

	            return;
	        }
	    }

	    float ExampleProperty
	    {
	        get;
	        set;
	    }

	    public float ExampleFunction()
	    {
	        return ExampleProperty;
	    }
	}

	/// <summary>
	/// This MonoBehavior template implements a form of the singleton pattern.
	/// It must be created in the editor or the c# script must dynamically add 
	/// itself as a component to a gameobject.
	/// 
	/// Note that i cannot call the static reference Instance because MonoBehaviour already
	/// has a member function named Instance
	/// </summary>
	public class SingletonMonoBehaviourTemplate : MonoBehaviour
	{
		private const string TAG = "SingletonMonoBehaviourTemplate: ";

		private static SingletonMonoBehaviourTemplate _Instance = null; //static reference to Singelton.

		public static SingletonMonoBehaviourTemplate Get()
		{
			return _Instance;
		}

		void Awake ()
		{
			if (_Instance == null) 
			{
				_Instance = this;
			} 
			else
			{
				Debug.LogError("SingletonMonoBehaviourTemplate: Instance already exists on GameObject: " + gameObject.name);
				// Unlike the persistent template, the duplicate is logged but not destroyed, so it
				// stays in the scene while Get keeps returning the first instance.
				return;
			}
		}
		
		float ExampleProperty
		{
			get;
			set;
		}
		
		public float ExampleFunction()
		{
			return ExampleProperty;
		}
	}
}
