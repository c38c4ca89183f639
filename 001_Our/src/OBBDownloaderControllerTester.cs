/*
 * Splash screen that waits for expansion data, draws a background with a status label, and loads
 * scene index 1 once the data is ready.
 */
using UnityEngine;

public class OBBDownloaderControllerTester : MonoBehaviour {
	[SerializeField] protected Texture _SplashBackground;
	[SerializeField] protected GUIStyle _TextStyle;

	private bool _DataReady;
	// Use this for initialization
	void Start ()
	{ 
		// If data is already attached, the flag is set at once; otherwise the flag waits for the
		// controller's ready callback.
		if(OBBDownloadController.Get().IsDataReady())
		{
			_DataReady = true;
		}
		else
		{
			OBBDownloadController.Get()._OnDataReady += OnDataReady;
		}

	}
	void OnDataReady()
	{
		_DataReady = true;
	}

	void Update () 
	{
		if(_DataReady)
		{
			// Called every frame while the flag is set, until the scene switch happens.
			Application.LoadLevel(1);
		}
	}

	void OnGUI()
	{
		GUI.DrawTexture(new Rect(0,0,Screen.width, Screen.height), _SplashBackground, ScaleMode.ScaleAndCrop);

		if(_DataReady)
		{
			GUI.Label(new Rect(Screen.width*0.4f, Screen.height*0.9f,
			                   Screen.width*0.2f, 50), "LOADING GAME ...", _TextStyle);
		}
		else
		{
			GUI.Label(new Rect(Screen.width*0.4f, Screen.height*0.9f,
			                   Screen.width*0.2f, 50), "DOWNLOADING GAME DATA...", _TextStyle);
		}
	}

}
