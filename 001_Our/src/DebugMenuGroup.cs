using System;
using System.Collections.Generic;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// A named group of the debug menu: buttons that run an action, and groups within it. A group
	/// or button added again under the same name is the one added before (a button takes the new action).
	/// </summary>
	public class DebugMenuGroup
	{
		#region Constant and Static Fields
		private const string TAG = "DebugMenuGroup: ";
		#endregion


		#region Fields
		private readonly string _Name;
		private readonly List<DebugMenuGroup> _Groups = new List<DebugMenuGroup>();
		private readonly List<KeyValuePair<string, Action>> _Buttons = new List<KeyValuePair<string, Action>>();
		private bool _Expanded = false;
		#endregion


		#region Constructors
		public DebugMenuGroup(string name)
		{
			_Name = name;
		}
		#endregion


		#region Public / Instance Methods
		public DebugMenuGroup AddGroup(string name)
		{
			DebugMenuGroup group = _Groups.Find(g => g._Name == name);
			if (group == null)
			{
				group = new DebugMenuGroup(name);
				_Groups.Add(group);
			}

			return group;
		}


		public void AddButton(string name, Action action)
		{
			_Buttons.RemoveAll(b => b.Key == name);
			_Buttons.Add(new KeyValuePair<string, Action>(name, action));
		}


		//! IMGUI: the group's own button folds it open or shut; open, it shows its groups and buttons.
		public void Draw()
		{
			if (GUILayout.Button((_Expanded ? "- " : "+ ") + _Name))
				_Expanded = !_Expanded;

			if (!_Expanded)
				return;

			for (int i = 0; i < _Groups.Count; i++)
				_Groups[i].Draw();

			for (int i = 0; i < _Buttons.Count; i++)
			{
				if (GUILayout.Button(_Buttons[i].Key))
					_Buttons[i].Value();
			}
		}
		#endregion
	}
}
