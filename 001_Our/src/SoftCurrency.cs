/*
 * Groups the two soft currencies, coins and resources, into value types: SoftCurrency holds whole
 * amounts and SoftCurrencyFloat holds fractional ones. Both expose their amounts through an
 * indexer keyed by SoftCurrencyType. Most arithmetic and min/max helpers loop over every enum
 * value through that indexer. SoftCurrency can also save and load itself as one GameSaveController
 * int per currency. It converts implicitly to the float form, and back only by an explicit
 * rounding cast.
 */
using UnityEngine;
using System.Linq;
using Newtonsoft.Json;

namespace Our
{
    [System.Serializable]
    public struct SoftCurrency
    {
        private const string TAG = "SoftCurrency: ";

        [SerializeField, JsonProperty]
        public int _Coins;

        [SerializeField, JsonProperty]
        public int _Resources;

        /// <summary>
        /// The loops cast 0 to Count - 1 to SoftCurrencyType, which relies on the enum values
        /// running contiguously from zero.
        /// </summary>
        public static readonly int Count = System.Enum.GetValues( typeof( SoftCurrencyType ) ).Length;
        /// <summary>
        /// Default value, so both amounts are 0.
        /// </summary>
        public static readonly SoftCurrency _Zero = new SoftCurrency();

        public SoftCurrency( int coins, int resources )
        {
            _Coins = coins;
            _Resources = resources;
        }

        /// <summary>
        /// Lets the per-currency loops below treat both fields alike.
        /// </summary>
        public int this[SoftCurrencyType softCurrencyType]
        {
            get
            {
                switch ( softCurrencyType )
                {
                    case SoftCurrencyType.Coins:
                        return _Coins;

                    case SoftCurrencyType.Resources:
                        return _Resources;

                    // Types other than the two fields read as 0, and the setter below ignores
                    // them.
                    default:
                        return 0;
                }
            }

            set
            {
                switch ( softCurrencyType )
                {
                    case SoftCurrencyType.Coins:
                        _Coins = value;
                        break;

                    case SoftCurrencyType.Resources:
                        _Resources = value;
                        break;
                }
            }
        }

        /// <summary>
        /// Each currency must be at or below the other's, so (5, 10) is within (5, 12) but (6, 0)
        /// is not.
        /// </summary>
        public bool IsLessOrEqual( SoftCurrency softCurrency )
        {
            return _Coins <= softCurrency._Coins && _Resources <= softCurrency._Resources;
        }

        public bool IsEqual( SoftCurrency softCurrency )
        {
            return _Coins == softCurrency._Coins && _Resources == softCurrency._Resources;
        }

        public bool IsZero()
        {
            return IsEqual( _Zero );
        }

        /// <summary>
        /// Works per currency, so the result can mix fields from both sides: (3, 8).Min((5, 2)) is
        /// (3, 2).
        /// </summary>
        public SoftCurrency Min( SoftCurrency other )
        {
            SoftCurrency result = new SoftCurrency();
            for ( int i = 0; i < Count; i++ )
            {
                SoftCurrencyType type = ( SoftCurrencyType ) i;
                result[type] = Mathf.Min( this[type], other[type] );
            }
            return result;
        }

        public SoftCurrency Max( SoftCurrency other )
        {
            SoftCurrency result = new SoftCurrency();
            for ( int i = 0; i < Count; i++ )
            {
                SoftCurrencyType type = (SoftCurrencyType) i;
                result[type] = Mathf.Max( this[type], other[type] );
            }
            return result;
        }

        public void Save( string saveKey )
        {
            for ( int i = 0; i < Count; i++ )
            {
                SoftCurrencyType type = ( SoftCurrencyType ) i;
                // One key per currency, built from saveKey and the currency type.
                GameSaveController.Get().SetInt( "{0}/{1}".Format_( saveKey, type ), this[type] );
            }
        }

        /// <summary>
        /// Writes into this struct, so it must be called on a variable; on a copy, such as a
        /// property's return value, the loaded amounts are lost.
        /// </summary>
        public void Load( string saveKey )
        {
            for ( int i = 0; i < Count; i++ )
            {
                SoftCurrencyType type = ( SoftCurrencyType ) i;
                this[type] = GameSaveController.Get().GetInt( "{0}/{1}".Format_( saveKey, type ) );
            }
        }

        /// <summary>
        /// Each amount is rounded separately with Mathf.RoundToInt, half to even: 5 coins times 0.5
        /// gives 2, and 7 coins give 4.
        /// </summary>
        public static SoftCurrency operator *( SoftCurrency softCurrency, float factor )
        {
            return new SoftCurrency()
            {
                _Coins = Mathf.RoundToInt( softCurrency._Coins * factor ),
                _Resources = Mathf.RoundToInt( softCurrency._Resources * factor ),
            };
        }

        public static SoftCurrency operator +( SoftCurrency lhs, SoftCurrency rhs )
        {
            SoftCurrency result = new SoftCurrency();
            for ( int i = 0; i< Count; i++ )
            {
                SoftCurrencyType type = ( SoftCurrencyType ) i;
                result[type] = lhs[type] + rhs[type];
            }
            return result;
        }

        /// <summary>
        /// No clamping: taking (10, 0) from (5, 0) gives (-5, 0).
        /// </summary>
        public static SoftCurrency operator -(SoftCurrency lhs, SoftCurrency rhs)
        {
            SoftCurrency result = new SoftCurrency();
            for (int i = 0; i < Count; i++)
            {
                SoftCurrencyType type = (SoftCurrencyType)i;
                result[type] = lhs[type] - rhs[type];
            }
            return result;
        }
    }

    [System.Serializable]
    public struct SoftCurrencyFloat
    {
        private const string TAG = "SoftCurrencyFloat: ";

        [SerializeField, JsonProperty]
        public float _Coins;

        [SerializeField, JsonProperty]
        public float _Resources;

        /// <summary>
        /// Same enum-based count as SoftCurrency, used by the loops below.
        /// </summary>
        public static readonly int Count = System.Enum.GetValues( typeof( SoftCurrencyType ) ).Length;
        public static readonly SoftCurrencyFloat _Zero = new SoftCurrencyFloat();

        public float this[SoftCurrencyType softCurrencyType]
        {
            get
            {
                switch ( softCurrencyType )
                {
                    case SoftCurrencyType.Coins:
                        return _Coins;

                    case SoftCurrencyType.Resources:
                        return _Resources;

                    default:
                        return 0;
                }
            }

            set
            {
                switch ( softCurrencyType )
                {
                    case SoftCurrencyType.Coins:
                        _Coins = value;
                        break;

                    case SoftCurrencyType.Resources:
                        _Resources = value;
                        break;
                }
            }
        }

        public bool IsLessOrEqual( SoftCurrencyFloat softCurrency )
        {
            return _Coins <= softCurrency._Coins && _Resources <= softCurrency._Resources;
        }

        public bool IsEqual( SoftCurrencyFloat softCurrency )
        {
            // Compared with Mathf.Approximately, so tiny float differences still count as equal,
            // unlike the exact check in the int form.
            return Mathf.Approximately( _Coins, softCurrency._Coins ) && Mathf.Approximately( _Resources, softCurrency._Resources );
        }

        public bool IsZero()
        {
            return IsEqual( _Zero );
        }

        /// <summary>
        /// Scales without rounding, unlike the int form.
        /// </summary>
        public static SoftCurrencyFloat operator *( SoftCurrencyFloat softCurrency, float factor )
        {
            return new SoftCurrencyFloat()
            {
                _Coins = softCurrency._Coins * factor,
                _Resources = softCurrency._Resources * factor
            };
        }

        /// <summary>
        /// Multiplies currency by currency, coins with coins and resources with resources.
        /// </summary>
        public static SoftCurrencyFloat operator *( SoftCurrencyFloat lhs, SoftCurrencyFloat rhs )
        {
            SoftCurrencyFloat result = new SoftCurrencyFloat();
            for ( int i = 0; i < Count; i++ )
            {
                SoftCurrencyType type = ( SoftCurrencyType ) i;
                result[type] = lhs[type] * rhs[type];
            }
            return result;
        }

        public static SoftCurrencyFloat operator +( SoftCurrencyFloat lhs, SoftCurrencyFloat rhs )
        {
            SoftCurrencyFloat result = new SoftCurrencyFloat();
            for ( int i = 0; i < Count; i++ )
            {
                SoftCurrencyType type = ( SoftCurrencyType ) i;
                result[type] = lhs[type] + rhs[type];
            }
            return result;
        }

        /// <summary>
        /// Implicit; int amounts above 16,777,216 may lose precision as float.
        /// </summary>
        public static implicit operator SoftCurrencyFloat( SoftCurrency sc )
        {
            SoftCurrencyFloat result = new SoftCurrencyFloat();
            for ( int i = 0; i < Count; i++ )
            {
                SoftCurrencyType type = ( SoftCurrencyType ) i;
                result[type] = sc[type];
            }
            return result;
        }

        /// <summary>
        /// Rounds each amount half to even, so 2.5 coins becomes 2 and 3.5 becomes 4.
        /// </summary>
        public static explicit operator SoftCurrency( SoftCurrencyFloat sc )
        {
            SoftCurrency result = new SoftCurrency();
            for ( int i = 0; i < Count; i++ )
            {
                SoftCurrencyType type = ( SoftCurrencyType ) i;
                result[type] = Mathf.RoundToInt( sc[type] );
            }
            return result;
        }
    }
}
