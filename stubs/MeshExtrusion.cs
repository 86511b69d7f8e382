// Stand-in for the MeshExtrusion helper: finds a mesh's boundary edges and sweeps the mesh along a
// list of matrices, writing the swept solid into another mesh.
using System.Collections.Generic;
using UnityEngine;

public class MeshExtrusion
{
	/// <summary>A boundary edge: its two vertices in the winding order of its only triangle.</summary>
	public class Edge
	{
		public int[] vertexIndex = new int[2];
		public int faceIndex;
	}

	/// <summary>Edges used by exactly one triangle. Vertices at the same position count as one
	/// (seams of split vertices are not boundaries).</summary>
	public static Edge[] BuildManifoldEdges(Mesh mesh)
	{
		Vector3[] v = mesh.vertices;
		int[] tris = mesh.triangles;
		int[] weld = new int[v.Length];
		Dictionary<Vector3Key, int> firstAt = new Dictionary<Vector3Key, int>();
		for (int i = 0; i < v.Length; i++)
		{
			Vector3Key k = new Vector3Key(v[i]);
			int f;
			if (!firstAt.TryGetValue(k, out f)) firstAt[k] = f = i;
			weld[i] = f;
		}
		Dictionary<long, int> uses = new Dictionary<long, int>();
		List<Edge> found = new List<Edge>();
		for (int pass = 0; pass < 2; pass++)
			for (int t = 0; t + 2 < tris.Length; t += 3)
				for (int e = 0; e < 3; e++)
				{
					int a = tris[t + e], b = tris[t + (e + 1) % 3];
					int wa = weld[a], wb = weld[b];
					if (wa == wb) continue;
					long key = (long)Mathf.Min(wa, wb) << 32 | (uint)Mathf.Max(wa, wb);
					int n;
					uses.TryGetValue(key, out n);
					if (pass == 0) uses[key] = n + 1;
					else if (n == 1) found.Add(new Edge { vertexIndex = new int[] { a, b }, faceIndex = t / 3 });
				}
		return found.ToArray();
	}

	/// <summary>Writes into extrudedMesh one ring of the outline per matrix, joined along the edges,
	/// with the source's faces as caps at the first and last matrix; u from the source uv, v from 0 at
	/// the first matrix to 1 at the last. invertFaces flips every triangle.</summary>
	public static void ExtrudeMesh(Mesh srcMesh, Mesh extrudedMesh, Matrix4x4[] extrusion, Edge[] edges, bool invertFaces)
	{
		Vector3[] sv = srcMesh.vertices;
		Vector2[] suv = srcMesh.uv;
		int[] stris = srcMesh.triangles;
		int m = extrusion.Length, n = sv.Length;
		if (m == 0) { extrudedMesh.Clear(); return; }

		// outline vertices, each with its slot in a ring
		Dictionary<int, int> slot = new Dictionary<int, int>();
		List<int> outline = new List<int>();
		foreach (Edge e in edges)
			foreach (int vi in e.vertexIndex)
				if (!slot.ContainsKey(vi)) { slot[vi] = outline.Count; outline.Add(vi); }
		int r = outline.Count, ringStart = 2 * n;

		Vector3[] verts = new Vector3[2 * n + r * m];
		Vector2[] uvs = new Vector2[verts.Length];
		for (int i = 0; i < n; i++)
		{
			Vector2 uv = i < suv.Length ? suv[i] : Vector2.zero;
			verts[i] = extrusion[0].MultiplyPoint3x4(sv[i]);
			verts[n + i] = extrusion[m - 1].MultiplyPoint3x4(sv[i]);
			uvs[i] = uvs[n + i] = uv;
		}
		for (int ring = 0; ring < m; ring++)
		{
			float v = m > 1 ? ring / (float)(m - 1) : 0f;
			for (int k = 0; k < r; k++)
			{
				int vi = outline[k];
				verts[ringStart + ring * r + k] = extrusion[ring].MultiplyPoint3x4(sv[vi]);
				uvs[ringStart + ring * r + k] = new Vector2(vi < suv.Length ? suv[vi].x : 0f, v);
			}
		}

		// Faces point out of the solid when it is swept along the front of the source faces (front:
		// clockwise, normal cross(b-a, c-a)): the start cap is the source reversed, the end cap the
		// source, walls wound to match. invertFaces flips them all.
		List<int> tris = new List<int>(stris.Length * 2 + edges.Length * (m - 1) * 6);
		for (int t = 0; t + 2 < stris.Length; t += 3) AddTriangle(tris, stris[t + 2], stris[t + 1], stris[t], invertFaces);
		for (int t = 0; t + 2 < stris.Length; t += 3) AddTriangle(tris, n + stris[t], n + stris[t + 1], n + stris[t + 2], invertFaces);
		for (int ring = 0; ring + 1 < m; ring++)
			foreach (Edge e in edges)
			{
				int a0 = ringStart + ring * r + slot[e.vertexIndex[0]], b0 = ringStart + ring * r + slot[e.vertexIndex[1]];
				int a1 = a0 + r, b1 = b0 + r;
				AddTriangle(tris, a1, a0, b0, invertFaces);
				AddTriangle(tris, b1, a1, b0, invertFaces);
			}

		extrudedMesh.Clear();
		extrudedMesh.vertices = verts;
		extrudedMesh.uv = uvs;
		extrudedMesh.triangles = tris.ToArray();
		extrudedMesh.RecalculateNormals();
		extrudedMesh.RecalculateBounds();
	}

	static void AddTriangle(List<int> tris, int a, int b, int c, bool invert)
	{
		tris.Add(a);
		tris.Add(invert ? c : b);
		tris.Add(invert ? b : c);
	}

	// Position key for welding: exact float components.
	struct Vector3Key : System.IEquatable<Vector3Key>
	{
		readonly float x, y, z;
		public Vector3Key(Vector3 v) { x = v.x; y = v.y; z = v.z; }
		public bool Equals(Vector3Key o) { return x == o.x && y == o.y && z == o.z; }
		public override bool Equals(object o) { return o is Vector3Key && Equals((Vector3Key)o); }
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() * 397) ^ (z.GetHashCode() * 7919); }
	}
}
