// Stand-in for UnityNativeDialogPlugin's DialogManager (the device's native dialogs). It prints each dialog and shows it
// as a child object "Dialog<id>" with its text and one button object per choice ("Decide"/"Cancel" or "Close"), so
// the host's `click DialogManager/Dialog1/Decide` (or a test's Answer) picks the button that is called back:
// true for decide or close, false for cancel.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DialogManager : MonoBehaviour
{
	private static DialogManager _Instance;

	private string _DecideLabel = "Yes";
	private string _CancelLabel = "No";
	private string _CloseLabel = "Close";
	private int _LastId;
	private readonly List<KeyValuePair<int, Action<bool>>> _OpenDialogs = new List<KeyValuePair<int, Action<bool>>>();

	public static DialogManager Instance
	{
		get
		{
			if (_Instance == null) new GameObject("DialogManager").AddComponent<DialogManager>();
			return _Instance;
		}
	}

	private void Awake()
	{
		if (_Instance != null && _Instance != this) { Destroy(this); return; }
		_Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public void SetLabel(string decide, string cancel, string close)
	{
		_DecideLabel = decide;
		_CancelLabel = cancel;
		_CloseLabel = close;
	}

	public int ShowSelectDialog(string title, string message, Action<bool> callback)
	{
		int id = Show(title, message, callback);
		AddButton(id, "Decide", _DecideLabel, true);
		AddButton(id, "Cancel", _CancelLabel, false);
		return id;
	}

	public int ShowSubmitDialog(string title, string message, Action<bool> callback)
	{
		int id = Show(title, message, callback);
		AddButton(id, "Close", _CloseLabel, true);
		return id;
	}

	public void DissmissDialog(int id)
	{
		if (_OpenDialogs.RemoveAll(d => d.Key == id) > 0) Destroy(transform.Find("Dialog" + id).gameObject);
	}

	/// <summary>The text of the newest open dialog, or null when none is open.</summary>
	public string OpenDialogText
	{
		get { return _OpenDialogs.Count == 0 ? null : transform.Find("Dialog" + _OpenDialogs[_OpenDialogs.Count - 1].Key).GetComponent<Text>().text; }
	}

	/// <summary>The stand-in's control for a test: presses a button of the newest open dialog; false when none is open.</summary>
	public bool Answer(bool decide)
	{
		if (_OpenDialogs.Count == 0) return false;
		Press(_OpenDialogs[_OpenDialogs.Count - 1].Key, decide);
		return true;
	}

	private int Show(string title, string message, Action<bool> callback)
	{
		int id = ++_LastId;
		_OpenDialogs.Add(new KeyValuePair<int, Action<bool>>(id, callback));
		GameObject dialog = new GameObject("Dialog" + id, typeof(Text));
		dialog.transform.SetParent(transform, false);
		dialog.GetComponent<Text>().text = title + ": " + message;
		Debug.Log("DialogManager: Dialog" + id + ": " + title + ": " + message);
		return id;
	}

	private void AddButton(int id, string name, string label, bool result)
	{
		GameObject button = new GameObject(name, typeof(Button), typeof(Text));
		button.transform.SetParent(transform.Find("Dialog" + id), false);
		button.GetComponent<Text>().text = label;
		button.GetComponent<Button>().onClick.AddListener(() => Press(id, result));
	}

	private void Press(int id, bool result)
	{
		int index = _OpenDialogs.FindIndex(d => d.Key == id);
		if (index < 0) return;
		Action<bool> callback = _OpenDialogs[index].Value;
		DissmissDialog(id);
		Debug.Log("DialogManager: Dialog" + id + " answered " + (result ? "decide" : "cancel"));
		if (callback != null) callback(result);
	}
}
