using System.Collections.Generic;
using Our;
using Our.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.TestUtil;

namespace Game.Tests
{
	/// <summary>
	/// The rules of the small UI widgets, run in the engine stand-in as a scene would hold them.
	/// </summary>
	public class WidgetTests
	{
		public WidgetTests()
		{
			Engine.Reset();
		}

		[Fact]
		public void ToggleWithText_ReportsCodeChangesAndClicks()
		{
			GameObject go = new GameObject("SoundToggle");
			go.SetActive(false);
			Toggle toggle = go.AddComponent<Toggle>();
			Text label = go.AddComponent<Text>();
			ToggleWithText widget = go.AddComponent<ToggleWithText>();
			SetField(widget, "_Toggle", toggle);
			SetField(widget, "_Text", label);
			go.SetActive(true);

			var reported = new List<bool>();
			widget._OnValueChanged = reported.Add;
			widget.Value = true;
			widget.Value = true;
			Engine.Click(go);

			Assert.Equal(new[] { true, false }, reported);
			Assert.False(widget.Value);
		}

		[Fact]
		public void ExtendedCanvasScaler_OnlyDownscales()
		{
			// The stand-in's screen is 1024x768.
			Canvas small = NewScaledCanvas(new Vector2(800f, 600f), 0.5f);
			Canvas large = NewScaledCanvas(new Vector2(1920f, 1080f), 1f);
			Engine.Step();

			// A smaller reference would scale up to 1.28: capped at 1.
			Assert.Equal(1f, small.scaleFactor, 3);
			// The smaller ratio wins whatever the match slider says (height alone would give 0.711).
			Assert.Equal(1024f / 1920f, large.scaleFactor, 3);
		}

		private static Canvas NewScaledCanvas(Vector2 referenceResolution, float match)
		{
			GameObject go = new GameObject("Canvas");
			Canvas canvas = go.AddComponent<Canvas>();
			ExtendedCanvasScaler scaler = go.AddComponent<ExtendedCanvasScaler>();
			scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
			scaler.referenceResolution = referenceResolution;
			scaler.matchWidthOrHeight = match;
			scaler._AllowOnlyDownscale = true;
			return canvas;
		}

		[Fact]
		public void CircleArrange_SpreadsChildrenClockwiseFromUp()
		{
			GameObject root = new GameObject("Circle");
			root.SetActive(false);
			root.transform.position = new Vector3(1f, 1f, 0f);
			float[] distances = { 1f, 3f, 2f, 2f };
			for (int i = 0; i < distances.Length; i++)
			{
				GameObject child = new GameObject("Item" + i);
				child.transform.SetParent(root.transform, false);
				child.transform.position = root.transform.position + new Vector3(distances[i], 0f, 0f);
			}
			CircleArrange arrange = root.AddComponent<CircleArrange>();
			SetField(arrange, "_Rotate", true);
			root.SetActive(true);

			// The mean distance, 2, is the radius: up, right, down, left.
			Vector3[] expected = { new Vector3(1f, 3f, 0f), new Vector3(3f, 1f, 0f), new Vector3(1f, -1f, 0f), new Vector3(-1f, 1f, 0f) };
			for (int i = 0; i < expected.Length; i++)
				Assert.True(root.transform.GetChild(i).position == expected[i], "child " + i + " at " + root.transform.GetChild(i).position);
			// Each child's up axis points away from the centre.
			Assert.True(Vector3.Distance(root.transform.GetChild(1).up, Vector3.right) < 1e-4f);
		}
	}
}
