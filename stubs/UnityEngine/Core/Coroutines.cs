// Stand-in for Unity's engine: coroutine handles, yield instructions and asynchronous operations (run by Engine.Step).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour _Owner;
		internal readonly Stack<IEnumerator> _Stack = new Stack<IEnumerator>();
		internal object _Wait;
		internal int _WaitFrame;
		internal float _ResumeTime;
		internal bool _Done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	//! Completes after a few frames; a scene load then waits for allowSceneActivation.
	public class AsyncOperation : YieldInstruction
	{
		internal Action _Load;
		readonly int _Frames;
		int _Step;

		internal AsyncOperation(Action load, int frames)
		{
			_Load = load;
			_Frames = frames;
			Engine.AddOperation(this);
		}

		public bool isDone { get; private set; }
		public float progress { get; private set; }
		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }
		public event Action<AsyncOperation> completed;

		internal void Tick()
		{
			if (_Step < _Frames) { _Step++; progress = _Step == _Frames ? 0.9f : 0.9f * _Step / _Frames; return; }
			if (allowSceneActivation) Complete();
		}

		internal void Complete()
		{
			if (isDone) return;
			Engine.OperationDone(this);
			_Load?.Invoke();
			progress = 1f;
			isDone = true;
			completed?.Invoke(this);
		}
	}

	public class ResourceRequest : AsyncOperation
	{
		Object _Asset;
		internal ResourceRequest(Func<Object> load) : base(null, 2) { _Load = () => _Asset = load(); }

		//! Reading the asset before the request is done finishes it at once, as in Unity.
		public Object asset { get { Complete(); return _Asset; } }
	}
}
