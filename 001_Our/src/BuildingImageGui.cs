/*
 * Rebuilds a building's in-world sprite stack as UI Images inside this RectTransform. SetBuilding
 * takes the visual for the requested upgrade level, clamped to the last level. It uses that
 * visual's first child SpriteRenderer as the main sprite, adds any extra sprites marked by
 * MilitaryBaseBuildingAdditionalGuiSprite, and sorts them all back to front. PrepareImages then
 * supplies one active Image per sprite by cloning the first Image. Each Image is sized and placed
 * relative to the main sprite, using one scale ratio taken from fitting the main sprite into this
 * rect.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Our
{
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class BuildingImageGui : MonoBehaviour
    {
		struct SpriteInfo
		{
			public SpriteRenderer _Renderer;

			public SpriteInfo(SpriteRenderer spriteRenderer)
			{
				_Renderer = spriteRenderer;
			}

			public Sprite Sprite { get { return _Renderer.sprite; } }
			public Transform Transform { get { return _Renderer.transform; } }
		}

		const string TAG = "BuildingImageGui: ";

        Image _BuildingImage;

        NewRequiredComponentsWithID _NewComponentsWithID;

        [SerializeField]
        [RequiredComponentID(typeof(Image), true)]
        string _BuildingImageComponentID = "building_image";

        List<Image> _Images = new List<Image>();

        protected NewRequiredComponentsWithID NewComponentsWithID
        {
            get
            {
                if (_NewComponentsWithID == null)
                {
                    _NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
                }
                return _NewComponentsWithID;
            }
        }

        void UpdateComponentsWithID()
        {
            _BuildingImage = NewComponentsWithID.GetRegisteredComponent<Image>(_BuildingImageComponentID);
        }

		public void SetBuilding(MilitaryBaseBuildingBase building, int level)
		{
			SpriteInfo mainSpriteInfo = new SpriteInfo();
			List<SpriteInfo> spriteInfos = new List<SpriteInfo>();

			// Clamp to the last configured level. With no levels this gives -1, the block below is
			// skipped, and PrepareImages(0) hides every Image.
			level = Mathf.Min(level, building.UpgradeLevels.Count - 1);

			if(level >= 0)
			{
				GameObject visual = building.UpgradeLevels[level].Visual;
				if(visual != null)
				{
					{
						// The first SpriteRenderer found, inactive ones included, becomes the main
						// sprite. It sets the scale and the origin for all the others.
						SpriteRenderer spriteRenderer = visual.GetComponentInChildren<SpriteRenderer>(true);
						if((spriteRenderer != null) && (spriteRenderer.sprite != null))
						{
							mainSpriteInfo = new SpriteInfo(spriteRenderer);
							spriteInfos.Add(mainSpriteInfo);
						}
					}

					foreach(MilitaryBaseBuildingAdditionalGuiSprite iter in visual.GetComponentsInChildren<MilitaryBaseBuildingAdditionalGuiSprite>(true))
					{
						SpriteRenderer spriteRenderer = iter.SpriteRenderer;
						if((spriteRenderer != null) && (spriteRenderer.sprite != null))
						{
							spriteInfos.Add(new SpriteInfo(spriteRenderer));
						}
					}
				}
			}

			// Images receive sprites in list order, and PrepareImages moves each Image to the end
			// of the sibling list in that same order, so later entries draw on top.
			spriteInfos.Sort(CompareSpriteInfo);
			PrepareImages(spriteInfos.Count);

			// Layout needs a main sprite as its reference. If only additional sprites were found,
			// their Images are activated but get no sprite or placement here.
			if((spriteInfos.Count > 0) && (mainSpriteInfo._Renderer != null) && (mainSpriteInfo.Sprite != null))
			{
				Transform mainTransform = mainSpriteInfo.Transform;
				Sprite mainSprite = mainSpriteInfo.Sprite;

				Rect mainSpriteLocalSceneRect = mainSprite.CalcRectInScene();
				Rect ownerRect = this.transform.GetRectTransform().rect;

				// The owner rect, adjusted by FixAspectRatio to the main sprite's aspect, is
				// divided by that sprite's scene size to give UI units per scene unit on each
				// axis. For example, an adjusted size of 200x100 over a 2x1 sprite gives (100,
				// 100).
				Vector2 ratio = ownerRect.FixAspectRatio(mainSpriteLocalSceneRect, false).size.SimpleDivide(mainSpriteLocalSceneRect.size);
				
				for(int i = 0; i < spriteInfos.Count; ++i)
				{
					SpriteInfo spriteInfo = spriteInfos[i];
					Sprite sprite = spriteInfo.Sprite;
					Transform transform = spriteInfo.Transform;

					// The renderer's scale relative to the main transform, so sprites scaled
					// differently from the main one keep their relative size.
					Vector2 transformScale = (Vector2)transform.CalcScaleIn(mainTransform);

					Rect localSpriteSceneRect = sprite.CalcRectInScene().Scale(transformScale);

					Image image = _Images[i];

					image.sprite = sprite;

					Rect localImageRect = localSpriteSceneRect;
					localImageRect.size = localImageRect.size.SimpleMultiplication(ratio);

					RectTransform imageRectTranform = image.rectTransform;
					imageRectTranform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, localImageRect.size.x);
					imageRectTranform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, localImageRect.size.y);
					// The rect is read back after resizing so that the centering below uses the
					// size the RectTransform actually took under its anchors.
					localImageRect = imageRectTranform.rect;

					// This sprite's offset from the main sprite in the main transform's local
					// space; the main sprite's own offset is zero.
					Vector2 localImagePosition = (Vector2)mainTransform.InverseTransformPoint(transform.position);

					Vector2 localImagePositionTransformed = localImagePosition.SimpleMultiplication(ratio);

					// This shift moves the image's center onto the owner's center. Adding the
					// scaled offset then places each sprite where it sits relative to the main
					// one.
					Vector2 imageRectPositionDifference = ownerRect.center - localImageRect.center;

					imageRectTranform.localPosition = imageRectPositionDifference + localImagePositionTransformed;
				}
			}
		}

        protected void Awake()
        {
            UpdateComponentsWithID();

			// The serialized image seeds the pool and nulls are dropped. If no image is registered
			// the pool stays empty, and PrepareImages then creates a fresh "icon" Image.
			_Images.Add(_BuildingImage);
			_Images.RemoveAll(i => i == null);
			_Images.ForEach(i => i.transform.SetParent(this.transform, false));

			_Images.ForEach(i => i.transform.localScale = Vector3.one);
        }

		/// <summary>
		/// Orders by sortingOrder ascending; when sortingOrder ties, the larger z comes first. For
		/// example, lhs z=5 and rhs z=1 give Sign(1-5) = -1, so lhs sorts first.
		/// </summary>
		static int CompareSpriteInfo(SpriteInfo lhs, SpriteInfo rhs)
		{
			int result = MathUtils.Sign(lhs._Renderer.sortingOrder - rhs._Renderer.sortingOrder);
			if(result == 0)
			{
				Vector3 rhsPosition = rhs.Transform.position;
				result = Mathf.RoundToInt(Mathf.Sign(rhsPosition.z - lhs.Transform.position.z));
			}

			return result;
		}

		/// <summary>
		/// Grows the pool to at least count Images by cloning the first one, then activates only
		/// the first count. Images are never destroyed; extra ones are only deactivated.
		/// </summary>
		void PrepareImages(int count)
		{
			if(_Images.Count == 0)
			{
				GameObject iconGameObject = new GameObject("icon");
				iconGameObject.transform.SetParent(this.transform, false);
				iconGameObject.GetOrAddComponent<RectTransform>();
				Image icon = iconGameObject.GetOrAddComponent<Image>();
				_Images.Add(icon);
			}

			while(_Images.Count < count)
			{
				Image clone = _Images[0];
				// A clone keeps the template's current sprite and size until SetBuilding
				// overwrites them.
				GameObject cloneGameObject = GameObject.Instantiate(clone.gameObject);
				cloneGameObject.transform.SetParent(clone.transform.parent, false);
				_Images.Add(cloneGameObject.GetOrAddComponent<Image>());
			}

			for(int i = 0; i < _Images.Count; ++i)
			{
				_Images[i].gameObject.SetActive(i < count);
				_Images[i].enabled = true;
				// Moving each Image to the last sibling in list order makes the UI draw order
				// match the sorted sprite list.
				_Images[i].transform.SetAsLastSibling();
			}
		}
    }
}
