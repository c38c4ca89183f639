// Stand-in for the Supersonic (ironSource) ads SDK's SupersonicEvents: the rewarded-video events the game subscribes
// to. The Supersonic stand-in never raises them.
using System;

public class SupersonicEvents
{
	public static event Action onRewardedVideoInitSuccessEvent;
	public static event Action<SupersonicError> onRewardedVideoInitFailEvent;
	public static event Action onRewardedVideoAdOpenedEvent;
	public static event Action<SupersonicPlacement> onRewardedVideoAdRewardedEvent;
	public static event Action onRewardedVideoAdClosedEvent;
}
