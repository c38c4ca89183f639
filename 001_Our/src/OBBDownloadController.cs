using UnityEngine;

/// <summary>
/// Waits for the expansion (OBB) data to be attached and raises _OnDataReady once it is; disables
/// itself afterwards so Update stops polling.
/// </summary>
public class OBBDownloadController : MonoBehaviour {

	private const string TAG = "OBBDownloadController: "; 

	public delegate void OnDataReadyDelegate();

	public static OBBDownloadController _Instance;
	/// <summary>
	/// Starts as an empty lambda so invoking it never needs a null check, and subscribers can use
	/// += directly.
	/// </summary>
	public OnDataReadyDelegate _OnDataReady = ()=>{};

	[SerializeField] protected string _PublicBase64Key = string.Empty;
	[SerializeField] protected bool _CheckForPatchFile = false;

	private string _MainObbPath;
	private string _PatchObbPath;
	
	private bool _Initialized = false;
	#region getter and setter
	public bool Initialized { get { return _Initialized; } }
	#endregion
	public static OBBDownloadController Get()
	{
		return _Instance;
	}

	/// <summary>
	/// Only the first instance becomes _Instance; later ones keep running but Get() never returns
	/// them.
	/// </summary>
	void Awake () {

		if(_Instance == null)
			_Instance = this;

		// When running in the editor we just let go ...
        if (Application.isEditor) 
        {
            // The editor is marked initialized before the key check, so a short key still lets the
            // editor proceed.
            _Initialized = true;
        }

		// A key shorter than 10 characters stops setup here, leaving _Initialized false on device,
		// so Update never reports data ready.
		if (_PublicBase64Key.Length < 10) {
			Debug.LogError(TAG +"Invalid APPLICATION PUBLIC key. Please provide valid Base64 key.");
			return;
		}

		if (!enabled)
			return;

		// Initialize OBB downloader with query key
		if (GooglePlayDownloader.InitDownloader(_PublicBase64Key) == false) {
			if(GooglePlayDownloader.RunningOnAndroid())
				Debug.LogError(TAG+"OBB Downloader failed to initialize!");
			
			return;
		}

		_Initialized = true;
		
		// Check if we already have OBB files imported
		if(IsOBBAttached()) {
			// Disabling here makes IsOBBAttached return true from then on, because it treats a
			// disabled component as attached.
			enabled = false;
			return;
		}

		FetchOBBs();
	}

	void Update () {
		if (!_Initialized)
			return;

		// Polled every frame because the downloader gives no status callback; only the attached
		// check ends the wait.
		if (IsOBBAttached()) {
			// OBB files are ready, report back game ready to run
			_OnDataReady ();
			enabled = false;
			return;
		}

		// Currently there is no status report from downloader - skipping...
	}

	// GUI stuff
	void OnGUI() 
	{
		// Shown only when a main OBB path was found but the data path does not end in ".obb".
		if(_Initialized && _MainObbPath != null && !IsOBBAttached()) {
			GUI.Label(new Rect(0, 0, 500, 50), "Wrong main OBB file! Can't attach game data.");
		}
	}

	void OnDestroy() {
		if ( _Instance == this ) {
			_Instance = null;
		}
		
		// Runs even when this was not the registered instance, so destroying a duplicate also
		// tears down the shared downloader.
		GooglePlayDownloader.DestroyDownloader ();
	}
    /// <summary>
    /// Is the OBB data attached to the APK
    /// </summary>
    /// <returns></returns>
	public bool IsDataReady()
	{
		return IsOBBAttached ();
	}

    /// <summary>
    /// Fetch the main or patch OBB file
    /// </summary>
	public void FetchOBBs() {

		// Unreachable from Awake, which only calls this after setting _Initialized, but it guards
		// any other caller.
		if (!_Initialized) {
			Debug.LogError(TAG+"OBB downloader is not initialized!");
			return;
		}

		UpdateObbPaths();
		
		// Concerning patch file - it might not be uploaded at all by the developer 
		// even when _CheckForPatchFile = true - terminate patch attach check

		if (_Initialized) 
        {

            // Fetches when the main file is missing, or when a patch is expected and absent; a
            // missing patch therefore triggers a fetch too.
            if ((_MainObbPath == null) || (_CheckForPatchFile && _PatchObbPath == null))
                GooglePlayDownloader.FetchOBB();
		}
	}
    /// <summary>
    /// Find out if the OBB is attached (simply check application path).
    /// </summary>
    /// <returns></returns>
	private bool IsOBBAttached() {

        // In the editor, or once disabled, data counts as present, which is what makes the enabled
        // = false in Update and Awake final.
        if (UnityEngine.Application.isEditor || !enabled)
            return true;

		if (_Initialized == false)
			return false;

		// Attachment is judged only by the running data path, not by the paths found in
		// UpdateObbPaths.
		return (Application.dataPath.EndsWith(".obb"));
	}

	/// <summary>
    /// Grabs access to the OBB files - can either be on external storage or readable from APK file.
    /// </summary>
    /// <returns></returns>
	private bool UpdateObbPaths ()
    {
		if(_Initialized == false)
			return false;

		string expPath = GooglePlayDownloader.GetExpansionFilePath();
		if (expPath == null) {
			Debug.LogError(TAG+"OBB path not available, not supported on device?");
		} else {

			Debug.Log(TAG+ "Looking for OBB in external storage path:" + expPath);
			
			// Check for main OBB
			_MainObbPath = GooglePlayDownloader.GetMainOBBPath(expPath);			
			if (_MainObbPath == null) {
				Debug.Log(TAG+ "Main OBB not found.");
			}				

			// Check for patch OBB
			_PatchObbPath = GooglePlayDownloader.GetPatchOBBPath(expPath);			
			if (_CheckForPatchFile && _PatchObbPath == null) {
				Debug.Log(TAG+ "Patch OBB not found.");
			}
		}
			
		// Returns true even when no expansion path exists; callers learn of a missing file only
		// through the null path fields.
		return true;
	}
}
