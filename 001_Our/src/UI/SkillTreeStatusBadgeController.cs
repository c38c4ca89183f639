/*
 * Keeps one status badge under _BadgeParent that matches a soldier's elite status. Each request
 * sets _NextType and loads the matching prefab asynchronously. A load whose type no longer equals
 * _NextType is dropped, so only the latest request creates a badge. Each new badge receives the
 * current one as the badge it replaces. A newly unlocked elite status first shows the transition
 * badge, and once that has faded in, the elite badge is loaded to replace it.
 */
namespace Our.UI
{
	using UnityEngine;

	using System;


	public class SkillTreeStatusBadgeController : MonoBehaviour
	{
		private const string TAG = "SkillTreeStatusBadgeController: ";

		private SkillTreeStatusBadge _CurrentBadge = null;

		private Type _CurrentType = Type.None;
		private Type _NextType = Type.None;

		[SerializeField]
		private UIComponents _UIComponents = new UIComponents();

		[SerializeField, ResourceReference(typeof(SkillTreeStatusBadge))]
		private ResourceReference _StandardBadgePrefab = new ResourceReference();
		[SerializeField, ResourceReference(typeof(SkillTreeStatusBadge))]
		private ResourceReference _TransitionToEliteBadgePrefab = new ResourceReference();
		[SerializeField, ResourceReference(typeof(SkillTreeStatusBadge))]
		private ResourceReference _EliteBadgePrefab = new ResourceReference();


		public void SetEliteStatusUnlocked(bool value, bool changedNow)
		{
			// Locked gives Standard, unlocked earlier gives Elite, and unlocked just now gives
			// TransitionToElite.
			Type nextType = !value ? Type.Standard : !changedNow ? Type.Elite : Type.TransitionToElite;
			_NextType = nextType;

			// Without an animated change the old badge is removed at once, so the new badge gets
			// no previous badge and appears immediately.
			if (!changedNow && _CurrentBadge != null)
			{
				UnityUtils.Destroy(_CurrentBadge.gameObject);
				_CurrentBadge = null;
			}

			FindNextBadgeReference().LoadAsync<SkillTreeStatusBadge>((badgePrefab) =>
			{
				this.OnBadgePrefabLoaded(badgePrefab, nextType);
			}, changedNow);
		}


		private void OnBadgePrefabLoaded(SkillTreeStatusBadge badgePrefab, Type prefabType)
		{
			// For example, an Elite request followed by a Standard request before the Elite load
			// returns leaves the Elite prefab unused.
			if (prefabType == _NextType)
			{
				SkillTreeStatusBadge previousBadge = _CurrentBadge;
				GameObject newBadgeGameObject = UnityEngine.Object.Instantiate(badgePrefab.gameObject);

				_CurrentBadge = newBadgeGameObject.GetComponent<SkillTreeStatusBadge>();
				_CurrentBadge.transform.SetParent(_UIComponents._BadgeParent, false);
				_CurrentBadge.transform.GetRectTransform().SetAnchorsToFillParent();

				_CurrentBadge.Initialize(previousBadge);

				_CurrentType = prefabType;
				if (_CurrentType == Type.TransitionToElite)
				{
					_CurrentBadge._OnFadedIn += this.OnBadgeFadedIn;
				}
			}
		}
		private void OnBadgeFadedIn(SkillTreeStatusBadge badge)
		{
			// The follow-up load happens only while the transition badge is still current and no
			// newer request has changed _NextType.
			if (badge != null && badge == _CurrentBadge 
			&& _CurrentType == Type.TransitionToElite 
			&& _NextType == Type.TransitionToElite)
			{
				Type nextType = Type.Elite;
				_NextType = nextType;

				FindNextBadgeReference().LoadAsync<SkillTreeStatusBadge>((badgePrefab) =>
				{
					this.OnBadgePrefabLoaded(badgePrefab, nextType);
				});
			}
		}

		private ResourceReference FindNextBadgeReference()
		{
			// A None type matches no case and returns this new, empty reference.
			ResourceReference reference = new ResourceReference();
			switch (_NextType)
			{
				case Type.Standard:
					reference = _StandardBadgePrefab;
					break;
				case Type.TransitionToElite:
					reference = _TransitionToEliteBadgePrefab;
					break;
				case Type.Elite:
					reference = _EliteBadgePrefab;
					break;
			}
			return reference;
		}

		
		private enum Type
		{
			None,
			Standard,
			TransitionToElite,
			Elite
		}


		[Serializable]
		private struct UIComponents
		{
			public RectTransform _BadgeParent;
		}
	}
}
