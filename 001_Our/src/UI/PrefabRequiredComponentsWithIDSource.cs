namespace Our.UI
{
	/// <summary>
	/// The same registry of parts for a prefab that is instantiated many times: each instance finds
	/// its parts in its own hierarchy, never in another instance's.
	/// </summary>
	public abstract class PrefabRequiredComponentsWithIDSource : AdditionalRequiredComponentsWithIDSource
	{
		#region Constants -> Private

		private const string TAG = "PrefabRequiredComponentsWithIDSource: ";

		#endregion // Constants -> Private
	}
}
