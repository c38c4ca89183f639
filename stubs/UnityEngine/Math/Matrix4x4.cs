// Stand-in for the Unity engine's UnityEngine.Matrix4x4 (only the members the game calls).
namespace UnityEngine
{
	public struct Matrix4x4
	{
		public float m00, m10, m20, m30;
		public float m01, m11, m21, m31;
		public float m02, m12, m22, m32;
		public float m03, m13, m23, m33;

		public static Matrix4x4 identity
		{
			get { Matrix4x4 m = new Matrix4x4(); m.m00 = m.m11 = m.m22 = m.m33 = 1f; return m; }
		}

		public void SetColumn(int index, Vector4 column)
		{
			switch (index)
			{
				case 0: m00 = column.x; m10 = column.y; m20 = column.z; m30 = column.w; break;
				case 1: m01 = column.x; m11 = column.y; m21 = column.z; m31 = column.w; break;
				case 2: m02 = column.x; m12 = column.y; m22 = column.z; m32 = column.w; break;
				case 3: m03 = column.x; m13 = column.y; m23 = column.z; m33 = column.w; break;
				default: throw new System.IndexOutOfRangeException("Invalid column index!");
			}
		}
	}
}
