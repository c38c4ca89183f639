// Stand-in for the Unity engine's UnityEngine.UI.Graphic and MaskableGraphic: hold colour and material; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] protected Material m_Material;
		[SerializeField] Color m_Color = Color.white;
		[SerializeField] bool m_RaycastTarget = true;

		public virtual Color color { get { return m_Color; } set { m_Color = value; } }
		public virtual Material material { get { return m_Material; } set { m_Material = value; } }
		public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
		public RectTransform rectTransform { get { return transform as RectTransform; } }
		public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }

		public virtual void SetAllDirty() { }
		public virtual void SetVerticesDirty() { }
		public virtual void SetMaterialDirty() { }

		//! No tween: the colour's alpha is the target at once.
		public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
		{
			Color c = m_Color;
			c.a = alpha;
			m_Color = c;
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
		[SerializeField] bool m_Maskable = true;

		public bool maskable { get { return m_Maskable; } set { m_Maskable = value; } }
	}
}
