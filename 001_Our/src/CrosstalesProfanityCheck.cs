/*
 * Checks text for bad words through a BadWordFilter that OnEnable builds from the left-to-right
 * and right-to-left provider lists with "*" as replacement, and that OnDisable drops. Update polls
 * the filter's Ready state every frame into _Initalized, which IsInitialized reports.
 * IsStringValid rejects null or empty text and lets any other text through while the filter is not
 * ready. Once the filter is ready, it rejects text in which GetAll finds any word.
 */
using System.Collections.Generic;
using UnityEngine;
using Crosstales.BadWord;

namespace Our
{
    public class CrosstalesProfanityCheck : MonoBehaviour, IProfanityCheck
    {
        private const string TAG = "CrosstalesProfanityCheck: ";

        [Header("Bad Word Provider")]
        [Tooltip("List of all left-to-right providers")]
        public List<BadWordProvider> _BadWordProviderLTR;
        [Tooltip("List of all right-to-left providers")]
        public List<BadWordProvider> _BadWordProviderRTL;

        private bool _Initalized;
        private BadWordFilter _ProfanityFilter;

        private void OnEnable()
        {
            _ProfanityFilter = new BadWordFilter(_BadWordProviderLTR, _BadWordProviderRTL, "*");
        }

        private void Update()
        {
            // Cleared every frame so the flag follows the filter's current Ready state instead of
            // staying set once it was true.
            _Initalized = false;

            if (_ProfanityFilter != null && _ProfanityFilter.Ready())
            {
                _Initalized = true;   
            }
        }

        private void OnDisable()
        {
            _Initalized = false;
            _ProfanityFilter = null;
        }
        
        public bool IsInitialized()
        {
            return _Initalized;
        }

        public bool IsStringValid(string text)
        {
            if (text.IsEmptyOrNull())
                return false;

            if(!IsInitialized())
                return true;

            // Find all the bad words in the string
            List<string> findWords = new List<string>();
            findWords = _ProfanityFilter.GetAll(text);
	
            if(findWords.Count > 0)
                return false;  
		
            return true;
        }
    }
}
