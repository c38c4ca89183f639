// Stand-in for the Unity engine's UnityEngine.UI.CanvasScaler: works out the canvas scale factor from Screen's size, as Unity does.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class CanvasScaler : UIBehaviour
	{
		public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
		public enum ScreenMatchMode { MatchWidthOrHeight = 0, Expand = 1, Shrink = 2 }

		[SerializeField] protected ScaleMode m_UiScaleMode = ScaleMode.ConstantPixelSize;
		[SerializeField] protected float m_ReferencePixelsPerUnit = 100f;
		[SerializeField] protected float m_ScaleFactor = 1f;
		[SerializeField] protected Vector2 m_ReferenceResolution = new Vector2(800f, 600f);
		[SerializeField] protected ScreenMatchMode m_ScreenMatchMode = ScreenMatchMode.MatchWidthOrHeight;
		[SerializeField] protected float m_MatchWidthOrHeight;

		public ScaleMode uiScaleMode { get { return m_UiScaleMode; } set { m_UiScaleMode = value; } }
		public Vector2 referenceResolution { get { return m_ReferenceResolution; } set { m_ReferenceResolution = value; } }
		public ScreenMatchMode screenMatchMode { get { return m_ScreenMatchMode; } set { m_ScreenMatchMode = value; } }
		public float matchWidthOrHeight { get { return m_MatchWidthOrHeight; } set { m_MatchWidthOrHeight = value; } }

		/// <summary>
		/// Unity resets the canvas to scale 1 and 100 pixels per unit when the scaler is disabled;
		/// this stub has no OnDisable, so the last values stay.
		/// </summary>
		protected override void OnEnable()
		{
			base.OnEnable();
			Handle();
		}

		protected virtual void Update() { Handle(); }

		protected virtual void Handle()
		{
			// ConstantPhysicalSize falls to the pixel-size branch here; Unity scales it by the
			// screen's DPI.
			if (m_UiScaleMode == ScaleMode.ScaleWithScreenSize) HandleScaleWithScreenSize();
			else HandleConstantPixelSize();
		}

		protected virtual void HandleConstantPixelSize()
		{
			SetScaleFactor(m_ScaleFactor);
			SetReferencePixelsPerUnit(m_ReferencePixelsPerUnit);
		}

		protected virtual void HandleScaleWithScreenSize()
		{
			Vector2 screenSize = new Vector2(Screen.width, Screen.height);
			float scale = 1f;
			switch (m_ScreenMatchMode)
			{
				case ScreenMatchMode.MatchWidthOrHeight:
					float logWidth = (float)System.Math.Log(screenSize.x / m_ReferenceResolution.x, 2);
					float logHeight = (float)System.Math.Log(screenSize.y / m_ReferenceResolution.y, 2);
					scale = (float)System.Math.Pow(2, logWidth + (logHeight - logWidth) * Mathf.Clamp01(m_MatchWidthOrHeight));
					break;
				case ScreenMatchMode.Expand:
					scale = Mathf.Min(screenSize.x / m_ReferenceResolution.x, screenSize.y / m_ReferenceResolution.y);
					break;
				case ScreenMatchMode.Shrink:
					scale = Mathf.Max(screenSize.x / m_ReferenceResolution.x, screenSize.y / m_ReferenceResolution.y);
					break;
			}
			SetScaleFactor(scale);
			SetReferencePixelsPerUnit(m_ReferencePixelsPerUnit);
		}

		//! The scale the canvas on this object gets.
		protected void SetScaleFactor(float scaleFactor)
		{
			Canvas canvas = GetComponent<Canvas>();
			if (canvas != null) canvas.scaleFactor = scaleFactor;
		}

		protected void SetReferencePixelsPerUnit(float referencePixelsPerUnit)
		{
			Canvas canvas = GetComponent<Canvas>();
			if (canvas != null) canvas.referencePixelsPerUnit = referencePixelsPerUnit;
		}
	}
}
