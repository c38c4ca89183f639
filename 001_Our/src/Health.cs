/*
 * Tracks a health value clamped to 0..MaxValue and an alive flag, with two optional delegates. A
 * gate delegate can veto changes that would reach zero, and a destroyed delegate fires once when
 * health first drops to zero. Initialize arms the object, Clear disarms it, and every change goes
 * through SetHealth.
 */
namespace Our
{
    public class Health
    {
        private const string TAG = "Health: ";


        public CanBeDamagedDelegate _CanBeDamaged;
        public OnDestroyedDelegate _OnDestroyed;


        public float Value { get; private set; }
        public float MaxValue { get; private set; }
        public bool IsAlive { get; private set; }


        /// <summary>
        /// Leaves Value and MaxValue at 0 and IsAlive false until Initialize is called.
        /// </summary>
        public Health()
        {
        }


        public Health( float maxHealth, OnDestroyedDelegate onDestroyed )
        {
            Initialize( maxHealth, onDestroyed );
        }


        public void Initialize( float maxHealth, OnDestroyedDelegate onDestroyed )
        {
            Value = maxHealth;
            MaxValue = maxHealth;
            IsAlive = true;

            // Uses +=, so calling Initialize again without Clear registers the handler twice.
            _OnDestroyed += onDestroyed;
        }


        public void Clear()
        {
            Value = 0.0f;
            MaxValue = 0.0f;
            IsAlive = false;

            // Only the destroyed handler is dropped; _CanBeDamaged stays registered.
            _OnDestroyed = null;
        }


        public void AddHealth( float amount )
        {
            SetHealth( Value + amount );
        }


        public void TakeHealth( float amount )
        {
            SetHealth( Value - amount );
        }


        public void SetHealth( float value )
        {
            // The gate is consulted only when the new value is zero or below. Example: MaxValue
            // 100, Value 30, TakeHealth(50) gives -20; if _CanBeDamaged returns false, health
            // stays at 30, otherwise it clamps to 0 and dies.
            if( value > 0.0f ||       // the new health stays above zero
                this._CanBeDamaged == null ||    // we don't have any _CanBeDamaged delegate registered
                this._CanBeDamaged() )           // we have one - and it says we are allowed to be damaged
            {
                Value = UnityEngine.Mathf.Clamp( value, 0.0f, MaxValue );
                Update();
            }
        }


        public delegate void OnDestroyedDelegate();
        public delegate bool CanBeDamagedDelegate();


        private void Update()
        {
            // The IsAlive guard fires _OnDestroyed only on the alive-to-dead transition; healing
            // afterwards raises Value but leaves IsAlive false until Initialize.
            if( IsAlive == true )
            {
                IsAlive = Value > 0;

                if( IsAlive == false )
                {
                    if( this._OnDestroyed != null )
                    {
                        this._OnDestroyed();
                    }
                }
            }
        }


        public static implicit operator float( Health health )
        {
            return health.Value;
        }
    }
}
