namespace Our
{
	/// <summary>
	/// One social sign-in platform. Every step reports its outcome through SocialController's
	/// events (initialised, logged in, log-in failed, profile loaded), not through return values.
	/// </summary>
	public interface ISocialPlatform
	{
		SocialPlayer PlayerInfo { get; }

		void Initialize();

		void Login();

		void LoadUserProfile();

		SocialServiceType GetSocialServiceType();
	}
}
