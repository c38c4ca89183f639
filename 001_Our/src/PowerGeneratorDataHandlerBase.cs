/*
 * Extends the emplacement data handler for power generators. Each table level row adds a power
 * value and an X/Y range, and UpdateEmplacementProperties copies those values from a level row
 * into a PowerGeneratorProperties object. GetPropertyValues then exposes power and one combined
 * range for display. The base class drives creation of that object through
 * CreateEmplacementPropertiesInstance and per-level lookup through CalcPropertiesForLevel. This
 * class mostly forwards the generic emplacement members under generator-specific names.
 */
using UnityEngine;
using System.Collections.Generic;
using Our.TableEditor;
using Newtonsoft.Json;

namespace Our
{
    [JsonObject( MemberSerialization.OptIn )]
    public abstract class PowerGeneratorDataHandlerBase : EmplacementDataHandlerBase
    {
        private const string TAG = "PowerGeneratorDataHandlerBase: ";

        [TableEditorRowLevelData]
        [System.Serializable]
        public class PowerGeneratorLevelDataBase : EmplacementDataHandlerBase.EmplacementLevelDataBase
        {
            [JsonProperty, SerializeField, IncrementedNumberColumn]
            [Tooltip( "Power generator power on this level." )]
            public int _Power;

            [JsonProperty, SerializeField, IncrementedNumberColumn]
            [Tooltip( "Power generator range on this level." )]
            public int _RangeX;

            [JsonProperty, SerializeField, IncrementedNumberColumn]
            [Tooltip( "Power generator range on this level." )]
            public int _RangeY;
        }

        public class PowerGeneratorProperties : EmplacementPropertiesBase
        {
            public int _Power;
            public int _RangeX;
            public int _RangeY;

            /// <summary>
            /// Straight-line length of the range vector, so ranges of 3 and 4 show as 5.
            /// </summary>
            public float CalcRangeValueForGui()
            {
                return Mathf.Sqrt( _RangeX * _RangeX + _RangeY * _RangeY );
            }

            /// <summary>
            /// The values list must already reach the Power and Range indices, because a List
            /// indexer throws rather than growing the list.
            /// </summary>
            public override void GetPropertyValues( List<float> values )
            {
                base.GetPropertyValues( values );

                values[(int)EmplacementProperties.Power] = _Power;
                values[(int)EmplacementProperties.Range] = CalcRangeValueForGui();
            }
        }

        public const int _MinPowerGeneratorLevel = 1;

        /// <summary>
        /// Footprint in grid cells; one by one unless changed in the inspector.
        /// </summary>
        [SerializeField]
        public int _GridSizeX = 1;

        [SerializeField]
        public int _GridSizeY = 1;

        private PowerGeneratorProperties _PlayersPowerGeneratorProperties;

        public string PowerGeneratorName
        {
            get { return EmplacementName; }
        }

        public override void Initialize()
        {
            base.Initialize();
            return;
        }

        public int MaxPowerGeneratorLevel
        {
            get { return MaxEmplacementLevel; }
        }

        public bool IsPowerGeneratorCreated
        {
            get { return IsEmplacementCreated; }
        }

        public PowerGeneratorProperties PlayersPowerGeneratorProperties
        {
            get
            {
                // Only logs when the generator is not created; the stored value, possibly null, is
                // still returned.
                if ( ! IsPowerGeneratorCreated )
                {
                    Debug.LogError( @"PowerGeneratorDataHandlerBase: Accessing power generator properties while it wasn't even created!" );
                }
                return _PlayersPowerGeneratorProperties;
            }

            private set
            {
                _PlayersPowerGeneratorProperties = value;
            }
        }

        public override EmplacementPropertiesBase PlayersEmplacementProperties
        {
            get
            {
                return PlayersPowerGeneratorProperties;
            }

            protected set
            {
                // A value that is not a PowerGeneratorProperties becomes null through the as cast
                // instead of throwing.
                PlayersPowerGeneratorProperties = value as PowerGeneratorProperties;
            }
        }

        public override EmplacementPropertiesBase GetEmplacementProperties( int level )
        {
            return CalcPropertiesForLevel( level );
        }

        public PowerGeneratorProperties GetPowerGeneratorProperties( int level )
        {
            // Direct cast, so it throws InvalidCastException if the level's properties are of
            // another type.
            return ( PowerGeneratorProperties ) GetEmplacementProperties( level );
        }

        override protected EmplacementPropertiesBase CreateEmplacementPropertiesInstance()
        {
            return new PowerGeneratorProperties();
        }

        override protected EmplacementPropertyModifiersBase CreateEmplacementPropertyModifiersInstance()
        {
            return new EmplacementPropertyModifiersBase();
        }

        protected override void ModifyDamageProperty( EmplacementPropertiesBase emplacementProperties, float damageModifier )
        {
        }

        protected override void UpdateEmplacementProperties( EmplacementLevelDataBase currentLevelDataBase, EmplacementPropertiesBase propertiesBase )
        {
            base.UpdateEmplacementProperties( currentLevelDataBase, propertiesBase );

            // Both casts use as, so the inputs must be a PowerGeneratorLevelDataBase row and a
            // PowerGeneratorProperties object. Any other type gives null, and the assignments
            // below then throw.
            var powerGeneratorLevelDataBase = currentLevelDataBase as PowerGeneratorLevelDataBase;
            var properties = propertiesBase as PowerGeneratorProperties;
            properties._Power = powerGeneratorLevelDataBase._Power;
            properties._RangeX = powerGeneratorLevelDataBase._RangeX;
            properties._RangeY = powerGeneratorLevelDataBase._RangeY;
        }
    }
}
