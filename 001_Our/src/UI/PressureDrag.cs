/*
 * Lets a firm press start a drag mode that tracks which item the pointer moves over.
 * PressureDragItem forwards pressure begin and end, and PressureDragEventsHandler forwards drag
 * events, to the PressureDragRootBase found under their parent screen. The root records the
 * pointer that began the press, disables the behaviours registered under
 * _DisableOnPressureDragComponentID, and calls OnBeginPressureDrag. While dragging with that
 * pointer, it reports each change of hovered item through OnChangedHoveredItem. An end drag or
 * pressure end from the same pointer restores the behaviours and calls OnEndPressureDrag.
 * Subclasses override these three hooks.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Our.UI
{
	public class PressureDragEventsHandler : ScreenComponentBase, IDragHandler, IEndDragHandler, IBeginDragHandler
	{
		private const string TAG = "PressureDragEventsHandler: ";
		
		private PressureDragRootBase _Root;
		
		public void OnBeginDrag(PointerEventData eventData)
		{
			_Root.OnBeginDrag(eventData);
		}

		public void OnDrag (PointerEventData eventData)
		{
			_Root.OnDrag(eventData);
		}

		public void OnEndDrag (PointerEventData eventData)
		{
			_Root.OnEndDrag(eventData);
		}
		
		protected override void OnSetParentScreen(ScreenBase parentScreen)
		{
			base.OnSetParentScreen(parentScreen);
			
			// The root is looked up once, among the screen's children, when the parent screen is
			// assigned.
			_Root = parentScreen.GetComponentInChildren<PressureDragRootBase>();
			
			if(_Root == null)
			{
				Debug.LogError(TAG + "Couldn't find presure drag root component!");
			}
		}
	}

	public class PressureDragItem : ScreenComponentBase, IEventSystemHandler, IBeginPressureTouchHandler, IEndPressureTouchHandler
	{
		private const string TAG = "PressureDragItem: ";
		
		private PressureDragRootBase _Root;
		
		protected override void OnSetParentScreen(ScreenBase parentScreen)
		{
			base.OnSetParentScreen(parentScreen);
			
			_Root = parentScreen.GetComponentInChildren<PressureDragRootBase>();
			
			if(_Root == null)
			{
				Debug.LogError(TAG + "Couldn't find presure drag root component!");
			}
		}

		public void OnBeginPressureTouch(PointerEventData eventData)
		{
			_Root.OnBeginPressureTouch(this, eventData);
		}
		
		public void OnEndPressureTouch(PointerEventData eventData)
		{
			_Root.OnEndPressureTouch(this, eventData);
		}
	}
	
	public class PressureDragRootBase : MonoBehaviour
	{
		private const string TAG = "PressureDragRootBase: ";
		
		private const int _DefaultPointerID = 0;
		
		private NewRequiredComponentsWithID _NewComponentsWithID;
		protected NewRequiredComponentsWithID NewComponentsWithID
		{
			get
			{
				if(_NewComponentsWithID == null)
				{
					_NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
				}
				
				return _NewComponentsWithID;
			}
		}
		
		[RequiredComponentIDAttribute(typeof(UnityEngine.Behaviour), true)]
		[SerializeField]
		protected string _DisableOnPressureDragComponentID = "disable_on_pressure_drag";

		private List<Behaviour> _DisableOnPressureDrag;
		

		private void UpdateComponentsWithID()
		{
			// Called from Awake, so EnablePress and DisablePress depend on this list having been
			// filled before any pressure touch or destroy.
			_DisableOnPressureDrag = NewComponentsWithID.GetRegisteredComponents<Behaviour>(_DisableOnPressureDragComponentID);
		}
		
		
		//State
		private bool _EnabledDrag;
		private int _PointerID;
		private GameObject _LastGameObject;
		private PressureDragItem _LastItem;
		
		public void OnBeginPressureTouch(PressureDragItem item, PointerEventData eventData)
		{
			EnablePress(eventData, item);
		}

		public void OnEndPressureTouch(PressureDragItem item, PointerEventData eventData)
		{
			// item is not used here. Ending depends only on the pointer matching the one that
			// began the press.
			DisablePress(eventData);
		}

		public void OnBeginDrag(PointerEventData eventData)
		{
		}

		public void OnDrag(PointerEventData eventData)
		{
			if(_EnabledDrag)
			{
				if(IsInterested(eventData))
				{
					GameObject newObject = eventData.pointerCurrentRaycast.gameObject;
					
					// Comparing the raycast object first skips the parent search while the target
					// is unchanged.
					if(newObject != _LastGameObject)
					{
						_LastGameObject = newObject;
						
						// The hovered item is the PressureDragItem on the raycast object or its
						// parents, so child graphics resolve to their item. Moving off all items
						// reports null.
						PressureDragItem newItem = newObject != null ? newObject.GetComponentInParent<PressureDragItem>() : null;
						
						if(newItem != _LastItem)
						{
							_LastItem = newItem;
							OnChangedHoveredItem(newItem);
						}
					}
				}
			}
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			DisablePress(eventData);
		}


		protected virtual void OnBeginPressureDrag(PressureDragItem item)
		{
		}
		
		protected virtual void OnChangedHoveredItem(PressureDragItem item)
		{
		}
		
		protected virtual void OnEndPressureDrag()
		{
		}

		private bool IsInterested(PointerEventData eventData)
		{
			// A null eventData matches any pointer, which OnDestroy relies on to end an active
			// drag regardless of pointer.
			return eventData == null || eventData.pointerId == _PointerID;
		}
		
		
		// Life cycle.
		protected void Awake()
		{
			UpdateComponentsWithID();
		}
		
		protected void OnDestroy()
		{
			DisablePress(null);
		}
		
		private void EnablePress(PointerEventData eventData, PressureDragItem item)
		{
			// A second press while the mode is active is ignored, so the first pointer keeps the
			// drag. _LastItem starts at the pressed item, so hovering it raises no change.
			// _LastGameObject starts null, so the first drag event always resolves the item again.
			if(!_EnabledDrag)
			{
				_EnabledDrag = true;
			
				_PointerID = eventData.pointerId;
				_LastGameObject = null;
				
				_LastItem = item;
				
				_DisableOnPressureDrag.ForEach(behaviour => behaviour.enabled = false);

				OnBeginPressureDrag(item);
			}
		}
		
		private void DisablePress(PointerEventData eventData)
		{
			if(_EnabledDrag && IsInterested(eventData))
			{
				_EnabledDrag = false;
				
				_PointerID = _DefaultPointerID;
				_LastGameObject = null;
				
				_LastItem = null;
			
				_DisableOnPressureDrag.ForEach(behaviour => behaviour.enabled = true);
				
				OnEndPressureDrag();
			}
		}
	}
}
