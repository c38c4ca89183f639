using UnityEngine;

namespace Our
{
	/// <summary>
	/// Game Center sign-in. Game Center is reached only on an iOS device, through the engine's
	/// social API, which this build does not carry: its log-in and profile loading fail.
	/// </summary>
	public class GameCenterController : ISocialPlatform
	{
		private const string TAG = "GameCenterController: ";

		private SocialPlayer _PlayerInfo = new SocialPlayer();

		public SocialPlayer PlayerInfo
		{
			get { return _PlayerInfo; }
		}

		public void Initialize()
		{
			SocialController.Get().RaiseOnInitializeEvent(SocialServiceType.GameCenter);
		}

		public void Login()
		{
			Debug.Log(TAG + "Game Center is not available on " + Application.platform);
			SocialController.Get().RaiseOnLoginFailedEvent(SocialServiceType.GameCenter);
		}

		public void LoadUserProfile()
		{
			SocialController.Get().RaiseOnProfileDataLoadingFailedEvent(SocialServiceType.GameCenter);
		}

		public SocialServiceType GetSocialServiceType()
		{
			return SocialServiceType.GameCenter;
		}
	}
}
