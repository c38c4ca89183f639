// Stand-in for the Supersonic (ironSource) ads SDK's Supersonic.Agent. No ad network: starting and initialising do
// nothing, no rewarded video is ever available, and showing one does nothing (no SupersonicEvents are raised).

public class Supersonic
{
	static readonly Supersonic s_Agent = new Supersonic();

	public static Supersonic Agent { get { return s_Agent; } }

	public void start() { }
	public void validateIntegration() { }
	public void reportAppStarted() { }
	public void initRewardedVideo(string appKey, string userId) { }
	public void shouldTrackNetworkState(bool track) { }
	public bool isRewardedVideoAvailable() { return false; }
	public void showRewardedVideo() { }
}
