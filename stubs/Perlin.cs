// Stand-in for the outside Perlin noise helper (new Perlin(), Noise(x, y, z)): smooth 3D gradient
// noise in about -1..1, 0 at whole-number points.
using UnityEngine;

public class Perlin
{
	public float Noise(float x, float y, float z)
	{
		int xi = Mathf.FloorToInt(x), yi = Mathf.FloorToInt(y), zi = Mathf.FloorToInt(z);
		float xf = x - xi, yf = y - yi, zf = z - zi;
		float u = Fade(xf), v = Fade(yf), w = Fade(zf);
		float x00 = Mathf.Lerp(Grad(xi, yi, zi, xf, yf, zf), Grad(xi + 1, yi, zi, xf - 1, yf, zf), u);
		float x10 = Mathf.Lerp(Grad(xi, yi + 1, zi, xf, yf - 1, zf), Grad(xi + 1, yi + 1, zi, xf - 1, yf - 1, zf), u);
		float x01 = Mathf.Lerp(Grad(xi, yi, zi + 1, xf, yf, zf - 1), Grad(xi + 1, yi, zi + 1, xf - 1, yf, zf - 1), u);
		float x11 = Mathf.Lerp(Grad(xi, yi + 1, zi + 1, xf, yf - 1, zf - 1), Grad(xi + 1, yi + 1, zi + 1, xf - 1, yf - 1, zf - 1), u);
		return Mathf.Lerp(Mathf.Lerp(x00, x10, v), Mathf.Lerp(x01, x11, v), w);
	}

	static float Fade(float t) { return t * t * t * (t * (t * 6 - 15) + 10); }

	// one of the twelve edge directions of a cube, chosen by hashing the lattice point
	static float Grad(int x, int y, int z, float dx, float dy, float dz)
	{
		int h = x * 73856093 ^ y * 19349663 ^ z * 83492791;
		h = ((h >> 13) ^ h) * 1274126177;
		switch ((h >> 16) & 11)
		{
			case 0: return dx + dy; case 1: return -dx + dy; case 2: return dx - dy; case 3: return -dx - dy;
			case 4: return dx + dz; case 5: return -dx + dz; case 6: return dx - dz; case 7: return -dx - dz;
			case 8: return dy + dz; case 9: return -dy + dz; case 10: return dy - dz; default: return -dy - dz;
		}
	}
}
