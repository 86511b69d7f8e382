// Stand-in for the MegaShapes spline library: MegaShape (a component holding splines), MegaSpline,
// MegaKnot, MegaPathTarget and MegaShapeFollow (moves its object along a shape). Curves are cubic
// Bezier segments through the knots, in the shape's local space; AutoCurve gives them Catmull-Rom
// tangents. Alpha 0..1 is measured along the curve's length. Enums are in src/MegaEnums.cs.
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class MegaKnot
{
	public Vector3 p;
	public Vector3 invec;	// handle before the knot (absolute, local space)
	public Vector3 outvec;	// handle after the knot
	public float length;	// distance along the spline from its start to this knot
}

[Serializable]
public class MegaSpline
{
	const int Steps = 16;	// samples per segment for lengths
	public List<MegaKnot> knots = new List<MegaKnot>();
	public float length;

	/// <summary>Smooth tangents through the knots (Catmull-Rom), then lengths.</summary>
	public void AutoCurve()
	{
		int n = knots.Count;
		for (int i = 0; i < n; i++)
		{
			Vector3 prev = knots[Math.Max(i - 1, 0)].p, next = knots[Math.Min(i + 1, n - 1)].p;
			Vector3 t = (next - prev) * (i == 0 || i == n - 1 ? 1f / 3f : 1f / 6f);
			knots[i].invec = knots[i].p - t;
			knots[i].outvec = knots[i].p + t;
		}
		CalcLength();
	}

	/// <summary>Sets each knot's distance from the start and the total length.</summary>
	public float CalcLength()
	{
		length = 0f;
		for (int i = 0; i < knots.Count; i++)
		{
			knots[i].length = length;
			if (i == knots.Count - 1) break;
			Vector3 prev = knots[i].p;
			for (int k = 1; k <= Steps; k++)
			{
				Vector3 q = Bezier(i, k / (float)Steps);
				length += (q - prev).magnitude;
				prev = q;
			}
		}
		return length;
	}

	Vector3 Bezier(int s, float t)
	{
		MegaKnot a = knots[s], b = knots[s + 1];
		float u = 1f - t;
		return a.p * (u * u * u) + a.outvec * (3f * u * u * t) + b.invec * (3f * u * t * t) + b.p * (t * t * t);
	}

	Vector3 BezierTangent(int s, float t)
	{
		MegaKnot a = knots[s], b = knots[s + 1];
		float u = 1f - t;
		Vector3 d = (a.outvec - a.p) * (3f * u * u) + (b.invec - a.outvec) * (6f * u * t) + (b.p - b.invec) * (3f * t * t);
		return d.sqrMagnitude > 1e-12f ? d : b.p - a.p;
	}

	/// <summary>Local point at alpha (0..1 of the length, clamped), and the curve's direction there.</summary>
	public Vector3 Interpolate(float alpha, out Vector3 tangent)
	{
		int n = knots.Count;
		tangent = Vector3.forward;
		if (n == 0) return Vector3.zero;
		if (n == 1) return knots[0].p;
		if (length <= 0f) AutoCurve();
		float d = Mathf.Clamp01(alpha) * length;
		int s = 0;
		while (s < n - 2 && knots[s + 1].length <= d) s++;
		float target = d - knots[s].length, acc = 0f, t = 1f;
		Vector3 prev = knots[s].p;
		for (int k = 1; k <= Steps; k++)
		{
			Vector3 q = Bezier(s, k / (float)Steps);
			float l = (q - prev).magnitude;
			if (acc + l >= target) { t = (k - 1 + (l > 0f ? (target - acc) / l : 0f)) / Steps; break; }
			acc += l;
			prev = q;
		}
		tangent = BezierTangent(s, t);
		return Bezier(s, t);
	}
}

public class MegaShape : MonoBehaviour
{
	public List<MegaSpline> splines = new List<MegaSpline>();

	public void Awake() { AutoCurve(); }

	/// <summary>Recomputes tangents and lengths of spline s after its knots moved.</summary>
	public void AutoCurve(int s) { splines[s].AutoCurve(); }
	public void AutoCurve() { foreach (MegaSpline spline in splines) spline.AutoCurve(); }

	/// <summary>World point at alpha along spline s, and the world direction of the curve there.</summary>
	public Vector3 InterpCurve3D(int s, float alpha, out Vector3 direction)
	{
		Vector3 tangent;
		Vector3 local = splines[s].Interpolate(alpha, out tangent);
		Matrix4x4 m = transform.localToWorldMatrix;
		direction = m.MultiplyVector(tangent);
		return m.MultiplyPoint3x4(local);
	}
}

[Serializable]
public class MegaPathTarget
{
	public MegaShape shape;
}

public class MegaShapeFollow : MonoBehaviour
{
	public List<MegaPathTarget> Targets = new List<MegaPathTarget> { new MegaPathTarget() };
	public float Alpha;
	public float speed;			// units per second along the spline
	public Vector3 rotate;		// extra rotation (Euler degrees) after facing along the spline; z rolls
	public MegaRepeatMode loopmode = MegaRepeatMode.Loop;
	float direction = 1f;		// PingPong's current way

	public void Update()
	{
		MegaShape shape = Targets.Count > 0 && Targets[0] != null ? Targets[0].shape : null;
		if (shape == null || shape.splines.Count == 0) return;
		MegaSpline spline = shape.splines[0];
		if (spline.length <= 0f && spline.knots.Count > 1) spline.AutoCurve();
		if (loopmode != MegaRepeatMode.PingPong) direction = 1f;
		if (spline.length > 0f) Alpha += direction * speed * Time.deltaTime / spline.length;
		switch (loopmode)
		{
			case MegaRepeatMode.Loop: Alpha = Mathf.Repeat(Alpha, 1f); break;
			case MegaRepeatMode.Clamp: Alpha = Mathf.Clamp01(Alpha); break;
			case MegaRepeatMode.PingPong:
				if (Alpha > 1f) { Alpha = 2f - Alpha; direction = -direction; }
				else if (Alpha < 0f) { Alpha = -Alpha; direction = -direction; }
				Alpha = Mathf.Clamp01(Alpha);
				break;
		}
		Vector3 dir;
		transform.position = shape.InterpCurve3D(0, Alpha, out dir);
		if (dir.sqrMagnitude > 1e-12f)
			transform.rotation = Quaternion.LookRotation(dir, shape.transform.up) * Quaternion.Euler(rotate);
	}
}
