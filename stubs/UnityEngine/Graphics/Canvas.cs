// Stand-in for the Unity engine's UnityEngine.Canvas, CanvasGroup and ICanvasRaycastFilter: hold their settings; nothing is drawn.
namespace UnityEngine
{
	public sealed class Canvas : Behaviour
	{
		public float scaleFactor { get; set; } = 1f;
		public float referencePixelsPerUnit { get; set; } = 100f;

		//! Layout is not computed: nothing to bring up to date.
		public static void ForceUpdateCanvases() { }
	}

	public sealed class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
		public bool ignoreParentGroups { get; set; }
	}

	public interface ICanvasRaycastFilter
	{
		bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
	}
}
