/*
 * Cycles a SpriteRenderer through a sprite list at _FPS frames per second, advancing at most one
 * frame per Update and carrying leftover time forward.
 */
using System.Collections.Generic;
using UnityEngine;
using Our.Effects;
using Our.Cameras;

namespace Our {
	[RequireComponent( typeof( SpriteRenderer ) )]
	public class SimpleSpriteAnimation : MonoBehaviour {
		private const string TAG = "SimpleSpriteAnimation: ";

		public float _FPS = 30.0f;
		[SerializeField] public List<Sprite> _Sprites;

		private SpriteRenderer _Renderer;
		private float _AnimRuntime;
		private int _CurrentFrame;


		void Start () {
			_AnimRuntime = 0.0f;
			_Renderer = GetComponent<SpriteRenderer>();
		}

		void Update () {
			_AnimRuntime += Time.deltaTime;

			float frameTime = 1.0f / _FPS;
			// Example at 30 FPS: a 0.1 s hitch advances one frame and keeps 0.0667 s, so the
			// following Updates catch up one frame each.
			if ( _AnimRuntime > frameTime ) {
				_AnimRuntime -= frameTime;
				_CurrentFrame = ( _CurrentFrame + 1 ) % _Sprites.Count;
				_Renderer.sprite = _Sprites[ _CurrentFrame ];
			}
		}
	}
}
