using Newtonsoft.Json;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	/**
     * Integer value indication with optional animation.
     * It can indicate value itself using given label, or percentage value of progress bar using given filled image and/or rect transform.
     * If Animator and proper animation properties are provided, value is animated gradually to the current value. If provided animation properties are missing, value
     * switch is instantaneous.
     */
	public class StatusBarIntegerValueIndicatorUI : MonoBehaviour
	{
		private const string TAG = "StatusBarIntegerValueIndicatorUI: ";
        #region Inner types

        [Serializable]
		private class GuiObjects
		{
			[Tooltip("Label which indicates indicated value.")]
			[SerializeField]
			public Text _ValueLabel = null;

			[Tooltip("Filled image to indicate current progress.")]
			[SerializeField]
			public Image _FilledImage = null;

			[Tooltip("Rect transform to be relativelly moved according current progress.")]
			[SerializeField]
			public RectTransform _FilledRectTransform = null;
		}

        [Serializable]
        private class AnimationConfig
        {
            [Tooltip("Set animator if value change should be animated fluently or leave it empty for instant update.")]
            [SerializeField]
            public Animator _Animator = null;

            [Tooltip("Name of boolean propery of animator which is used to indicate whether there is a value to be animated, i.e. there is difference between current and target values.")]
            [SerializeField]
            public string _AnimateValuePropertyName = "animate_value";
            [NonSerialized]
            public int _AnimateValuePropertyNameHash = 0;

            [Tooltip("If checked, value animation configuration for hard currency will be used. If unchecked, general configuration will be used.")]
            [SerializeField]
            public bool _UseHardCurrencyConfiguration = false;

            [SerializeField]
            public bool _AnimateMaxValue = true;
        }

        /**
         * Animation fnished delegate.
         */
        public delegate void OnAnimationFinishedDelegate(StatusBarIntegerValueIndicatorUI valueIndicator);
        #endregion

        #region Interface
        public OnAnimationFinishedDelegate _OnAnimationFinished = null;

		[Tooltip("This value updates value (from currently displayed to target). This propery should be used by animation to actually animate displayed value. The bigger value is, the faster value changes.")]
		[SerializeField]
		public float _AnimValueChange = 0f;
		
		/**
		 * The value indicated by indicator, excluding frozen value.
		 */
		public int Value
		{
			get
			{
				return _TargetValue;
			}
			set
			{
				// Equal assignments are ignored, so setting the same value never recomputes speed
				// or reformats.
				if(_TargetValue != value)
				{
					_TargetValue = value;
					
					OnValueChanged();
				}
			}
		}
		
		private int FrozenTargetValue
		{
			get
			{
				// Number the animation runs toward: the target minus whatever is frozen. With
				// Value 120 and FrozenValue 20, the display settles on 100.
				return _TargetValue - FrozenValue;
			}
		}
		
		/**
		 * Minimum possible indicated value. The value is indicated by filled rect transform.
		 */
		public int MinValue
		{
			get
			{
				return _MinValue;
			}
			set
			{
				if(_MinValue != value)
				{
					_MinValue = value;
					
					OnValueChanged();
				}
			}
		}
		
		/**
		 * Maximum possible indicated value. The value is indicated by filled rect transform.
		 */
		public int MaxValue
		{
			get
			{
				return _TargetMaxValue;
			}
			set
			{
				if(_TargetMaxValue != value)
				{
					_TargetMaxValue = value;
					
					OnValueChanged();
				}
			}
		}
		
		/**
         * This is value which is considered as already subtracted from Value in VALUE PROPERTY SETTER, i.e. when animation of value is done, from animation point of view
		 * Value_Indicator.Value is considered as Value_Indicator.Value - Value_Indicator.FrozenValue. Running down actual animation value to Value_Indicator.Value, means
		 * running down animation value to Value_Indicator.Value - Value_Indicator.FrozenValue.
         * To freeze certain value, use method Value_Indicator.FreezeValue() method.
		 */
		public int FrozenValue{get; private set;} = 0;

        /**
         * AnimationConfig object which determines both configurations
         */
        private CurrencyIconsUIConfiguration.ValueAnimationConfig ValueAnimationConfig
        {
            get
            {
                return _AnimationConfig._UseHardCurrencyConfiguration ? CurrencyIconsUIConfiguration.Get()._HardCurrencyValueAnimationConfig : CurrencyIconsUIConfiguration.Get()._CurrencyValueAnimationConfig;
            }
        }

        #region Frozen value
        
        /**
		 * Use this method instead of simple value incrementation, e.g. value_indicator.Value += 100 with this method, this exact function might looks like this:
		 * value_indicator.Value += 100;
		 * value_indicator.FreezeValue(100);
		 * 
		 * If you want animation of value to run some units from indicated value:
		 * value_indicator.Value += 20; // and while value animation is running
		 * value_indicator.FreezeValue(20); // whole change of 20 previously added is hidden until it is backed up using next call
		 * ... // animation is done here the value is matching real value now
		 * value_indicator.UnfreezeValue(2); // now change of further 2 indicated units is done, only for View, because data are already set
		 * ...
		 * value_indicator.UnfreezeValue(18); // we are done with change of 20 units
		 */
		public void FreezeValue(int valueToFreeze)
		{
			// The clamp keeps FrozenValue no larger than Value, so FrozenTargetValue never drops
			// below zero while Value is non-negative.
			if (valueToFreeze > Value - FrozenValue)
			{
                Debug.LogError(TAG + "Trying to freeze {0} units while current value is {1} and currently frozen value is {2}!".Format_(valueToFreeze, Value, FrozenValue), gameObject);
				// The excess is logged, then clamped to what is still unfrozen, so the call still
				// freezes as much as it can.
				valueToFreeze = Value - FrozenValue;
			}
			FrozenValue += valueToFreeze;
			
			OnValueChanged();
		}
		
		public void UnfreezeValue(int valueToUnfreeze)
		{
			// FrozenValue never goes negative. An oversized unfreeze releases only what is frozen.
			if (valueToUnfreeze > FrozenValue)
			{
                Debug.LogError(TAG + "Trying to unfreeze {0} units while currently frozen value is {1}!".Format_(valueToUnfreeze, FrozenValue), gameObject);
				valueToUnfreeze = FrozenValue;
			}
			FrozenValue -= valueToUnfreeze;
			
			OnValueChanged();
		}
		#endregion
		
		/**
		 * Whether currently indicated value is animated
		 */
		public bool IsAnimated()
		{
			return _AnimationConfig._Animator != null;
		}
		
		/**
		 * Whether currently indicated value equals to change value
		 */
		public bool IsCurrentValueEqualToTarget()
		{
			// Approximate comparison is needed because the current values are floats that
			// interpolate toward integer targets.
			return Mathf.Approximately(_CurrentValue, FrozenTargetValue) && Mathf.Approximately(_CurrentMaxValue, _TargetMaxValue);
		}
		
		/**
		 * Format currently indicated value.
		 */
		public void Format()
		{
			if (IsAnimated())
			{
				// The animator writes _AnimValueChange each frame, and this turns it into a
				// per-frame step. Unscaled time keeps the animation running while the game is
				// paused or time-scaled. Example: 2 × 0.016 s × speed 50 gives a step of 1.6
				// units.
				float desiredChange = _AnimValueChange * Time.unscaledDeltaTime * _CurrentValueAnimationSpeed;
				// The change is consumed here, so a frame the animator does not drive adds no
				// further step.
				_AnimValueChange = 0;
				_CurrentValue = MathUtils.DeltaInterpolation(_CurrentValue, FrozenTargetValue, desiredChange);
				// When max-value animation is off, the max jumps straight to its target and only
				// the value moves.
				if (_AnimationConfig._AnimateMaxValue)
				{
					_CurrentMaxValue = MathUtils.DeltaInterpolation(_CurrentMaxValue, _TargetMaxValue, desiredChange);
				}
				else
				{
					_CurrentMaxValue = _TargetMaxValue;
				}

                bool isCurrentValueEqualToTarget = IsCurrentValueEqualToTarget();
                // The previous state is kept so the callback fires only on the frame the value
                // reaches its target, not on every frame it stays there.
                bool wasCurrentValueEqualToTarget = _WasCurrentValueEqualToTarget;
                _WasCurrentValueEqualToTarget = isCurrentValueEqualToTarget;

                // The bool stays true while there is a remaining difference, which keeps the
                // animator driving _AnimValueChange until both value and max match.
                _AnimationConfig._Animator.SetBool(_AnimationConfig._AnimateValuePropertyNameHash, !isCurrentValueEqualToTarget);
                if(isCurrentValueEqualToTarget != wasCurrentValueEqualToTarget)
                {
                    if(isCurrentValueEqualToTarget && _OnAnimationFinished != null)
                    {
                        _OnAnimationFinished(this);
                    }
                }
			}
			else
			{
				// Without an animator the value snaps, and the finished callback fires on every
				// Format call.
				_CurrentValue = FrozenTargetValue;
				_CurrentMaxValue = _TargetMaxValue;

                if (_OnAnimationFinished != null)
                {
                    _OnAnimationFinished(this);
                }
            }
			
			if(_GuiObjects._ValueLabel != null)
			{
				_GuiObjects._ValueLabel.text = _ValueFormatter.Format(_CurrentValue, _CurrentMaxValue);
			}
			
			// With a zero max the ratio stays 0, so an unset bar shows empty.
			float valueToMaxValueRatio = 0;
			if(_CurrentMaxValue != 0)
			{
                // A range of zero width counts as full, which avoids dividing by zero. Example:
                // min 5, max 5 gives 1.
                if (Mathf.Approximately(_CurrentMaxValue, _MinValue))
                {
                    valueToMaxValueRatio = 1;
                }
                else
                {
                    // Example: min 0, max 200, current 50 gives 0.25. Values outside the range are
                    // clamped to 0 or 1.
                    valueToMaxValueRatio = Mathf.Clamp01((_CurrentValue - _MinValue) / (_CurrentMaxValue - _MinValue));
                }
			}
			if(_GuiObjects._FilledImage != null)
			{
				_GuiObjects._FilledImage.fillAmount = valueToMaxValueRatio;
			}
			if(_GuiObjects._FilledRectTransform != null)
			{
				Vector2 rectTransformAnchorMin = _GuiObjects._FilledRectTransform.anchorMin;
				Vector2 rectTransformAnchorMax = _GuiObjects._FilledRectTransform.anchorMax;
                // The inverted option mirrors the position, so 0.25 becomes 0.75.
                float finalValueToMaxValueRatio = _InvertFilledRectTransformProgress ? (1f - valueToMaxValueRatio) : valueToMaxValueRatio;
				// Setting min and max x to the same ratio pins the rect at that horizontal
				// fraction of its parent while leaving the y anchors unchanged.
				rectTransformAnchorMin.x = finalValueToMaxValueRatio;
				rectTransformAnchorMax.x = finalValueToMaxValueRatio;
				_GuiObjects._FilledRectTransform.anchorMin = rectTransformAnchorMin;
				_GuiObjects._FilledRectTransform.anchorMax = rectTransformAnchorMax;
			}
		}

        public void FastForwardAnimation()
        {
            // Snapping both values first makes the speed computed in OnValueChanged use a zero
            // difference, and the next Format reports the value as reached.
            _CurrentValue = FrozenTargetValue;
            _CurrentMaxValue = _TargetMaxValue;

            OnValueChanged();
        }
        #endregion

        #region Unity events
        protected void Awake()
		{
			// The hash must exist before the first Format, which may call Animator.SetBool.
			UpdateAnimationHashes();
			OnValueChanged();
		}
        
        protected void Start()
        {
            // Start snaps to the target so the first frame shows the real value instead of
            // animating up from 0.
            FastForwardAnimation();
        }
		
		/// <summary>
		/// Unity calls this after the animator writes animated properties, so Format sees this
		/// frame's _AnimValueChange.
		/// </summary>
		protected void OnDidApplyAnimationProperties()
		{
			Format();
		}
		#endregion
        
        #region Private methods    
		protected void OnValueChanged()
		{
            // Speed scales with the remaining distance, so large jumps finish in a time set by the
            // configuration rather than crawling. With max animation on, the faster of the two
            // speeds wins so both finish together.
            _CurrentValueAnimationSpeed = ValueAnimationConfig.CalculateSpeed(Mathf.Abs(_CurrentValue - FrozenTargetValue));
            if (_AnimationConfig._AnimateMaxValue)
            {
                _CurrentValueAnimationSpeed = Mathf.Max(_CurrentValueAnimationSpeed, ValueAnimationConfig.CalculateSpeed(Mathf.Abs(_CurrentMaxValue - _TargetMaxValue)));
            }

            Format();
		}
		
		private void UpdateAnimationHashes()
		{
			// Changing _AnimateValuePropertyName at runtime has no effect until this runs again.
			_AnimationConfig._AnimateValuePropertyNameHash = Animator.StringToHash(_AnimationConfig._AnimateValuePropertyName);
		}
		#endregion
		
		#region Data
		
		[SerializeField]
		private GuiObjects _GuiObjects = new GuiObjects();

        [SerializeField]
        private AnimationConfig _AnimationConfig = new AnimationConfig();

        [SerializeField]
        private IntegerValueUIFormatter _ValueFormatter = new IntegerValueUIFormatter();

        [SerializeField]
        private bool _InvertFilledRectTransformProgress = false;

        /// <summary>
        /// Includes the frozen part. Only the display subtracts it.
        /// </summary>
        private int _TargetValue = 0; //< This value is target valutally presented, i.e. including frozen value
        private float _CurrentValue = 0f;

        private float _CurrentValueAnimationSpeed = 1f;

		private int _MinValue = 0;
		private int _TargetMaxValue = 0;
        private float _CurrentMaxValue = 0;
        /// <summary>
        /// Starts false so that reaching the target on the first animated frame still fires the
        /// finished callback.
        /// </summary>
        private bool _WasCurrentValueEqualToTarget = false;
        #endregion
    }
}
