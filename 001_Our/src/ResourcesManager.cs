namespace Our
{
	/// <summary>
	/// The game's resources are loaded by path through ResourceLoader (and ResourceReference,
	/// SpriteReference); this class only names them, so that files can alias ResourcesManager.Resources
	/// without clashing with UnityEngine.Resources.
	/// </summary>
	public static class ResourcesManager
	{
		public static class Resources
		{
		}
	}
}
