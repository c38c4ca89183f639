/*
 * Applies one material or one colour to a list of UI graphics. The list is set in the inspector or
 * filled by one of two context-menu scans, which include inactive children and replace the earlier
 * contents. Null entries and graphics that already have the value are skipped. Text elements keep
 * their material unless _ChangeTextMaterial is set.
 */
namespace Our.UI
{
	using UnityEngine;
	using UnityEngine.UI;

	using System.Collections.Generic;


	public class GuiMaterialSwitch : MonoBehaviour
	{
		private const string TAG = "GuiMaterialSwitch: ";

		[SerializeField]
		public bool _ChangeTextMaterial = false;
		[SerializeField]
		public List<MaskableGraphic> _GraphicElements = new List<MaskableGraphic>();

		[ContextMenu("Scan for all graphic")]
		public void ScanForAllGraphic()
		{
			_GraphicElements.Clear();
			// Collects every MaskableGraphic, Text included, while ScanForImages keeps only Image
			// components.
			this.gameObject.GetComponentsInChildren<MaskableGraphic>(true, _GraphicElements);
		}
		[ContextMenu("Scan for images")]
		public void ScanForImages()
		{
			_GraphicElements.Clear();
			_GraphicElements.AddRange(this.gameObject.GetComponentsInChildren<Image>(true));
		}

		public void SetMaterial(Material material)
		{
			_GraphicElements.ForEach((MaskableGraphic g) =>
			{
				SetMaterial(g, material);
			});
		}
		public void SetColor(Color color)
		{
			_GraphicElements.ForEach((MaskableGraphic g) =>
			{
				SetColor(g, color);
			});
		}

		private void SetMaterial(MaskableGraphic graphic, Material material)
		{
			if (graphic != null && graphic.material != material)
			{
				if (this._ChangeTextMaterial || graphic as Text == null)
				{
					graphic.material = material;
				}
			}
		}

		private void SetColor(MaskableGraphic graphic, Color color)
		{
			if (graphic != null && graphic.color != color)
			{
				graphic.color = color;
			}
		}
	}
}
