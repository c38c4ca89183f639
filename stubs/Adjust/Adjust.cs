// Stand-in for the Adjust SDK's Adjust component (attribution tracking). No network: it only holds the app token the
// game configures it with; nothing is tracked.
namespace com.adjust.sdk
{
	public class Adjust : UnityEngine.MonoBehaviour
	{
		public string appToken;
	}
}
