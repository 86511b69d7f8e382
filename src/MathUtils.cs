using UnityEngine;

/// <summary>
/// Reads the position and rotation back out of a transform matrix.
/// </summary>
public static class MathUtils
{
	public static Vector3 ExtractTranslationFromMatrix(ref Matrix4x4 matrix)
	{
		return new Vector3(matrix.m03, matrix.m13, matrix.m23);
	}
	
	public static Quaternion ExtractRotationFromMatrix(ref Matrix4x4 matrix)
	{
		Vector3 forward = new Vector3(matrix.m02, matrix.m12, matrix.m22);
		Vector3 upwards = new Vector3(matrix.m01, matrix.m11, matrix.m21);
		return Quaternion.LookRotation(forward, upwards);
	}
}
