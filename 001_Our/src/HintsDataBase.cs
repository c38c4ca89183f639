/*
 * Serialized list of localised title and description pairs, from which a random index can be
 * picked and then looked up.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Our
{
    public class HintsDatabase : ScriptableObject
    {
        private const string TAG = "HintsDatabase: ";


        [SerializeField]
        private List< Hint > _Hints = new List< Hint >{ };


        public int SelectHintIndex()
        {
            // NOTE: always true: Value >= 0 && Value < this.count
            return UnityEngine.Random.Range( 0 , this._Hints.Count );
        }


        /// <summary>
        /// Indexes the list directly, so an index outside 0..Count-1 throws.
        /// </summary>
        public Hint GetHint( int index )
        {
            return this._Hints[ index ];
        }


        [Serializable]
        public struct Hint
        {
            [SerializeField]
            public LocalisedString _Title;
            [SerializeField]
            public LocalisedString _Description;
        }
    }
}
