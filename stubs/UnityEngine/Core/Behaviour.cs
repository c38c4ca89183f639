// Stand-in for Unity's engine (UnityEngine.Behaviour): a component that can be enabled and disabled.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool _Enabled = true;

		public bool enabled
		{
			get { return _Enabled; }
			set
			{
				if (_Enabled == value) return;
				_Enabled = value;
				Engine.RefreshEnabled(this);
			}
		}
		public bool isActiveAndEnabled { get { return _Enabled && gameObject != null && gameObject.activeInHierarchy; } }
	}
}
