// Stand-in for the Unity engine's UnityEngine.SocialPlatforms user interfaces (the members the game reads).
namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
		Texture2D image { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		IUserProfile[] friends { get; }
	}
}
