/*
 * Shows a lock over some content on a screen and unlocks it when allowed. When the screen becomes
 * visible it writes the unlock level into a text and plays the "Hidden" or "Revealed" animator
 * trigger for the current lock state. It then tries to unlock at once. While the content is locked
 * and the screen is visible, it listens to the data handler's _OnCanBeUnlocked event and retries
 * on each call. The listener is dropped after a successful unlock or when the screen turns
 * invisible. Subclasses supply the data handler through the abstract property.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

namespace Our.UI
{
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public abstract class ContentLockGuiBase : ScreenComponentBase 
	{
		//==============================
		//PROTECTED MEMBERS
		private const string TAG = "ContentLockGuiBase: ";

		private Animator _Animator;
		private Text _LevelText;

		//==============================
		//PROPERTIES
		protected abstract ContentLockDataHandler ContentLockDataHandler
		{ get;}
    	
		//==============================
		//PUBLIC MEMBERS
		[RequiredComponentIDAttribute(typeof(Animator), true)]
		[SerializeField]
		protected string _AnimatorComponentID = "animator";

		[SerializeField]
		[RequiredComponentIDAttribute(typeof(Text), true)]
		protected string _LevelTextComponentID = "level_text";

		[SerializeField]
		private AnimatorController _AnimatorController = new AnimatorController();

		//==============================
		//PRIVATE AND SERIALIZED METHODS
		private void UpdateComponentsWithID()
		{
			_Animator = NewComponentsWithID.GetRegisteredComponent<Animator>(_AnimatorComponentID);
			_LevelText = NewComponentsWithID.GetRegisteredComponent<Text>(_LevelTextComponentID);
		}

		protected void Awake()
		{
			// The animator is found by ID before the base Awake and before
			// _AnimatorController.Initialize, so Initialize receives the found Animator and not
			// null.
			UpdateComponentsWithID();
			base.Awake();
			_AnimatorController.Initialize(_Animator);
		}
		
		protected override void OnScreenBecameVisible()
		{
			base.OnScreenBecameVisible();
			
			_LevelText.text = ContentLockDataHandler.UnlockLevel.ToString();
			
			if(ContentLockDataHandler.IsUnlocked)
			{
				_AnimatorController._Revealed.SetTrigger();
			}
			else
			{
				_AnimatorController._Hidden.SetTrigger();
				// Subscribed only while locked. Each visible period adds the listener once, and
				// OnScreenBecameInvisible or a successful Unlock removes it.
				ContentLockDataHandler._OnCanBeUnlocked += OnCanBeUnlocked;
			}
			// Checked right after subscribing, so content that is already unlockable when the
			// screen opens is unlocked without waiting for the event.
			if(ContentLockDataHandler.CanBeUnlocked())
			{
				Unlock();
			}
		}
		
		protected override void OnScreenBecameInvisible()
		{
			base.OnScreenBecameInvisible();
			
			ContentLockDataHandler._OnCanBeUnlocked -= OnCanBeUnlocked;
		}
		
		private void Unlock()
		{
			// The event can arrive at any time, so unlocking needs an opened or opening screen.
			// CanBeUnlocked is asked again here because OnCanBeUnlocked forwards without checking
			// it.
			if(ParentScreen.IsOpenedOrOpening && ContentLockDataHandler.CanBeUnlocked())
			{   
				ContentLockDataHandler.Unlock();
				// IsUnlocked is read back after Unlock() and not assumed. If the state did not
				// change, the listener stays and a later event retries.
				if(ContentLockDataHandler.IsUnlocked)
				{
					_AnimatorController._Revealed.SetTrigger();
					ContentLockDataHandler._OnCanBeUnlocked -= OnCanBeUnlocked;
				}	
			}
		}
		
		private void OnCanBeUnlocked()
		{
			Unlock();
		}

		
		//==============================
		//NESTED TYPES
		[Serializable]
		private class AnimatorController : GUIAnimatorControllerBase
		{
			//PROPERTIES
			public GUIAnimatorTriggerProperty _Hidden = new GUIAnimatorTriggerProperty("Hidden"); 
			public GUIAnimatorTriggerProperty _Revealed = new GUIAnimatorTriggerProperty("Revealed"); 
			
			//METHODS
			protected override void RegisterProperties()
			{
				base.AddProperty(_Hidden);
				base.AddProperty(_Revealed);
			}
		}
		//==============================
	}
}
