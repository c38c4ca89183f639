/*
 * Plays AudioSources from the serialized _Sounds list, chosen either by list index or by
 * GameObject name. The public methods take a single int or string, forms that animation events and
 * other callers can invoke.
 */
using System.Collections.Generic;
using UnityEngine;


namespace Our
{
  public class SoundControlAnimatorProxy : MonoBehaviour
  {
    #region Utilities.

    /// <summary>
    /// The index must fall inside _Sounds, and that entry must be set.
    /// </summary>
    public void Animator_PlaySoundByIndex(int soundIndex)
    {
      _Sounds[soundIndex].Play();
    }

    public void Animator_PlaySoundByName(string soundGameObjectName)
    {
      // An unknown name logs a warning with this component as context, and no sound plays.
      var sound = FindSound(soundGameObjectName);
      if (sound == null)
      {
        Debug.LogWarning(TAG + StringExtensions.Format_("Couldn't find sound with game object name \"{0}\"!", soundGameObjectName), this);
        return;
      }

      sound.Play();
    }

    #endregion // Utilities.

    #region Private members.

    /// <summary>
    /// Null entries are skipped, and the first AudioSource whose GameObject name matches wins.
    /// </summary>
    private AudioSource FindSound(string soundGameObjectName)
    {
      AudioSource sound = null;
      for (int i = 0; sound == null && i < _Sounds.Count; ++i)
      {
        if (_Sounds[i] != null && _Sounds[i].name == soundGameObjectName)
        {
          sound = _Sounds[i];
        }
      }

      return sound;
    }

    #endregion // Private members.


    #region Variables.

    private const string TAG = "SoundControlAnimatorProxy: ";
    [SerializeField] private List<AudioSource> _Sounds = new List<AudioSource>();

    #endregion // Variables.
  }
}
