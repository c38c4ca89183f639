// Stand-in for the Unity engine's UnityEngine.Random (System.Random underneath; Unity's range rules).
namespace UnityEngine
{
	public static class Random
	{
		static System.Random s_Random = new System.Random();

		//! Max is exclusive; an empty range gives min.
		public static int Range(int min, int max)
		{
			if (max <= min) return min;
			return s_Random.Next(min, max);
		}

		//! Both ends inclusive.
		public static float Range(float min, float max) { return min + (float)s_Random.NextDouble() * (max - min); }

		public static float value { get { return (float)s_Random.NextDouble(); } }

		public static Vector2 insideUnitCircle
		{
			get
			{
				double angle = s_Random.NextDouble() * 2.0 * System.Math.PI;
				double radius = System.Math.Sqrt(s_Random.NextDouble());
				return new Vector2((float)(System.Math.Cos(angle) * radius), (float)(System.Math.Sin(angle) * radius));
			}
		}
	}
}
