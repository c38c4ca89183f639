/*
 * Names three outcomes, implicitly numbered Failed 0, Skipped 1, Finished 2.
 */
namespace UnityEngine.Advertisements
{
	public enum ShowResult
	{
		Failed,
		Skipped,
		Finished,
	}
}
