// Stand-in for Unity's engine (UnityEngine.Transform): position, rotation, scale and the parent/child hierarchy.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> _Children = new List<Transform>();
		Transform _Parent;

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent { get { return _Parent; } set { SetParent(value, true); } }
		public Transform root { get { return _Parent == null ? this : _Parent.root; } }
		public int childCount { get { return _Children.Count; } }
		public Transform GetChild(int index) { return _Children[index]; }
		public IEnumerator GetEnumerator() { return _Children.ToArray().GetEnumerator(); }

		public Vector3 position
		{
			get { return _Parent == null ? localPosition : _Parent.TransformPoint(localPosition); }
			set { localPosition = _Parent == null ? value : _Parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return _Parent == null ? localRotation : _Parent.rotation * localRotation; }
			set { localRotation = _Parent == null ? value : Quaternion.Inverse(_Parent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return _Parent == null ? localScale : Vector3.Scale(_Parent.lossyScale, localScale); } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 local = localRotation * Vector3.Scale(localScale, p) + localPosition;
			return _Parent == null ? local : _Parent.TransformPoint(local);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (_Parent != null) p = _Parent.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(localRotation) * (p - localPosition);
			return new Vector3(Div(v.x, localScale.x), Div(v.y, localScale.y), Div(v.z, localScale.z));
		}
		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		public void Rotate(Vector3 axis, float angle) { localRotation = localRotation * Quaternion.AngleAxis(angle, axis); }

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == _Parent) return;
			Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
			_Parent?._Children.Remove(this);
			_Parent = p;
			p?._Children.Add(this);
			if (worldPositionStays)
			{
				position = pos; rotation = rot;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			if (!gameObject._Destroyed) Engine.RefreshActive(gameObject);
			Engine.CallMessageOnObject(gameObject, "OnTransformParentChanged");
		}
		//! Adding a RectTransform to a GameObject turns its Transform into one, in the same place of the hierarchy.
		internal Transform ReplaceWith(Transform t)
		{
			t._GameObject = _GameObject;
			t.localPosition = localPosition; t.localRotation = localRotation; t.localScale = localScale;
			t._Parent = _Parent;
			if (_Parent != null) _Parent._Children[_Parent._Children.IndexOf(this)] = t;
			foreach (Transform child in _Children) { child._Parent = t; t._Children.Add(child); }
			_GameObject._Components[_GameObject._Components.IndexOf(this)] = t;
			_Destroyed = true;
			return t;
		}
		internal void Detach() { _Parent?._Children.Remove(this); _Parent = null; }

		public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t._Parent) if (t == p) return true; return false; }

		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				t = t._Children.Find(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}

		IList<Transform> Siblings { get { return _Parent != null ? _Parent._Children : Engine.Roots(); } }
		public int GetSiblingIndex() { return Siblings.IndexOf(this); }
		/// <summary>
		/// Root objects never move here, while Unity reorders them too; an index past the end puts
		/// the child last.
		/// </summary>
		public void SetSiblingIndex(int index)
		{
			if (_Parent == null) return;
			_Parent._Children.Remove(this);
			_Parent._Children.Insert(System.Math.Max(0, System.Math.Min(index, _Parent._Children.Count)), this);
		}
		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
	}
}
