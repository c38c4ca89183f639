// Stand-in for Unity's engine (UnityEngine.QualitySettings): nothing is drawn, so the quality level changes nothing.
namespace UnityEngine
{
	public static class QualitySettings
	{
		public static void DecreaseLevel(bool applyExpensiveChanges = false) { }
	}
}
