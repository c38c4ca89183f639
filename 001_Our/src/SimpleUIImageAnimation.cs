/*
 * Runs the same frame loop as the sprite version but drives a UI Image, so the animation plays
 * inside a canvas.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Our.Cameras;

namespace Our {
	[RequireComponent( typeof( Image ) )]
	public class SimpleUIImageAnimation : MonoBehaviour {
		private const string TAG = "SimpleUIImageAnimation: ";

		public float _FPS = 30.0f;
		[SerializeField] public List<Sprite> _Sprites;

		private Image _Renderer;
		private float _AnimRuntime;
		private int _CurrentFrame;


		void Start () {
			_AnimRuntime = 0.0f;
			_Renderer = GetComponent<Image>();
		}

		void Update () {
			_AnimRuntime += Time.deltaTime;

			float frameTime = 1.0f / _FPS;
			if ( _AnimRuntime > frameTime ) {
				_AnimRuntime -= frameTime;
				// The index starts at 0, so the first sprite set after Start is index 1; the
				// modulo wraps back to 0 after the last.
				_CurrentFrame = ( _CurrentFrame + 1 ) % _Sprites.Count;
				_Renderer.sprite = _Sprites[ _CurrentFrame ];
			}
		}
	}
}
