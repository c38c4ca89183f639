using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Our
{
	// This guy is meant to fix an obvious issue when one has multiple darkened backgrounds for the tutorial sub-tasks - gets
	// triggered by the Awake() and OnDestroy() callbacks where it enables (and limits) the background only if it's a single one
	// that is active in the scene
    [RequireComponent(typeof(Image))]
    public class TutorialSingleBackgroundLimiter : MonoBehaviour
    {
        /// <summary>
        /// Static and shared by every scene, so entries remain until their objects are destroyed.
        /// </summary>
        private static List<TutorialSingleBackgroundLimiter> _Backgrounds = new List<TutorialSingleBackgroundLimiter>();

        private const string TAG = "TutorialSingleBackgroundLimiter: ";

        private void Awake()
        {
			// Disables the background if there's more than one
            if (_Backgrounds.Count > 0)
            {
                GetComponent<Image>().enabled = false;
            }

            _Backgrounds.AddWithoutDuplicate(this);
        }

        private void OnDestroy()
        {
			// After destruction only enable the background if there's just a single one left
            _Backgrounds.Remove(this);

            // The earliest remaining background is shown again, whichever was destroyed.
            if (_Backgrounds.Count > 0)
            {
                _Backgrounds[0].GetComponent<Image>().enabled = true;
            }
        }
    }
}
