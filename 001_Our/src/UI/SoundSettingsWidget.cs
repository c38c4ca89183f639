/*
 * Settings widget with two toggles for music and other sounds. The toggles mirror and change the
 * sound manager's enabled flags and save each choice to PlayerPrefs. They are found by component
 * ID in Awake, which also attaches their listeners; their state is read from the sound manager in
 * Start and again on each later enable.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Our.UI
{
  //
  // Our.UI.SoundSettingsWidget
  //

  [RequireComponent(typeof(NewRequiredComponentsWithID))]
  public class
  SoundSettingsWidget : MonoBehaviour
  {


    #region variables

    //
    // serialized
    //

    [SerializeField]
    [RequiredComponentIDAttribute(typeof(Toggle), true)]
    private string _MusicToggleComponentID = "music_toggle";

    [SerializeField]
    [RequiredComponentIDAttribute(typeof(Toggle), true)]
    private string _AudioToggleComponentID = "audio_toggle";


    //
    // private
    //

    private const string TAG = "SoundSettingsWidget: ";

    private Toggle                  _MusicToggle;
    private Toggle                  _AudioToggle;
    private NewRequiredComponentsWithID _NewComponentsWithID;
    private bool                         _IsPrepared;
    #endregion



    /// <summary>
    /// Created on first use: fetches the ID registry component, adding one if the object lacks it,
    /// and caches it for later reads.
    /// </summary>
    protected NewRequiredComponentsWithID
    NewComponentsWithID
    {
      get
      {
        if (_NewComponentsWithID == null)
        {
          _NewComponentsWithID =
            gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
        }
        return _NewComponentsWithID;
      }
    }

    private void
    UpdateComponentsWithID()
    {
      _MusicToggle =
        NewComponentsWithID.GetRegisteredComponent<Toggle>(_MusicToggleComponentID);

      _AudioToggle =
        NewComponentsWithID.GetRegisteredComponent<Toggle>(_AudioToggleComponentID);
    }


    //
    // MonoBehaviour functions
    //

    protected void
    Awake()
    {
      UpdateComponentsWithID();
      // Listeners are attached before the first sync, so the isOn assignments in UpdateSoundState
      // raise onValueChanged whenever the value differs, routing back into these handlers.
      _MusicToggle.onValueChanged.AddListener(OnMusicToggleValueChanged);
      _AudioToggle.onValueChanged.AddListener(OnAudioToggleValueChanged);
    }

    protected void
    Start()
    {
      // Start runs after the first OnEnable. The flag keeps that early OnEnable from reading the
      // sound manager before setup. The toggles are first synced here in Start.
      _IsPrepared = true;
      UpdateSoundState();
    }

    protected void
    OnEnable()
    {
      if (_IsPrepared)
      {
        UpdateSoundState();
      }
    }

    //
    // private
    //

    private void
    UpdateSoundState()
    {
      _MusicToggle.isOn = TCSoundManager.Get().GetMusicEnabled();
      _AudioToggle.isOn = TCSoundManager.Get().GetTCSoundsEnabled();
    }

    private void
    OnMusicToggleValueChanged(bool value)
    {
      // Sets the manager from the toggle, then re-reads it so the toggle and the saved value match
      // what the manager reports; the stored int is 1 for enabled and 0 otherwise.
      TCSoundManager.Get().SetMusicEnabled(_MusicToggle.isOn);
      UpdateSoundState();
      PlayerPrefs.SetInt("VolumeMusic", TCSoundManager.Get().GetMusicEnabled() ? 1 : 0);
    }

    private void
    OnAudioToggleValueChanged(bool value)
    {
      // Same sequence for the other sounds, saved under their own PlayerPrefs key.
      TCSoundManager.Get().SetTCSoundsEnabled(_AudioToggle.isOn);
      UpdateSoundState();
      PlayerPrefs.SetInt("VolumeTCSounds", TCSoundManager.Get().GetTCSoundsEnabled() ? 1 : 0);
    }
  } // class SoundSettingsWidget

} // namespace Our.UI
