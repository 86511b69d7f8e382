// Stand-in for the Unity engine's rendering, audio, camera, light, particle, animation and physics
// components. There is no renderer and no sound here: these keep the state the scripts set and
// read (isPlaying, colours, materials, meshes); the camera projects points; Animator and colliders
// are driven each frame by Animation.cs and Physics.cs.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }

	public static class RenderSettings
	{
		public static bool fog;
		public static FogMode fogMode = FogMode.ExponentialSquared;
		public static Color fogColor;
		public static float fogDensity;
		public static Color ambientLight;
	}

	public class Texture : Object { }
	public class Texture2D : Texture { }
	public class Sprite : Object { }
	public class AudioClip : Object
	{
		public float length;
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public int renderQueue = 2000;
		public Material() { }
		public Material(Material source) { color = source.color; renderQueue = source.renderQueue; name = source.name; floats = new Dictionary<string, float>(source.floats); }
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		public void SetFloat(string property, float value) { floats[property] = value; }
		public float GetFloat(string property) { float value; floats.TryGetValue(property, out value); return value; }
		/// <summary>
		/// SetTexture and SetVector keep nothing, unlike the engine's Material, which stores the
		/// values for the shader and for GetTexture and GetVector.
		/// </summary>
		public void SetTexture(string property, Texture value) { }
		public void SetVector(string property, Vector4 value) { }
	}

	public class Mesh : Object
	{
		/// <summary>
		/// These are plain fields, so editing an element of these arrays changes the mesh at once.
		/// The engine's getters return copies that take effect only when assigned back.
		/// </summary>
		public Vector3[] vertices = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public int[] triangles = new int[0];
		public void Clear() { vertices = new Vector3[0]; uv = new Vector2[0]; triangles = new int[0]; }
		/// <summary>
		/// Both do nothing here and no normals or bounds are kept, where the engine computes them
		/// from the vertices.
		/// </summary>
		public void RecalculateNormals() { }
		public void RecalculateBounds() { }
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		// Reading mesh gives this object its own copy, as in the engine.
		[NonSerialized] Mesh ownMesh;
		public Mesh mesh
		{
			get
			{
				if (ownMesh != null && ownMesh == (object)sharedMesh) return ownMesh;
				ownMesh = sharedMesh == null ? new Mesh() : (Mesh)Object.Instantiate(sharedMesh);
				sharedMesh = ownMesh;
				return ownMesh;
			}
			set { sharedMesh = ownMesh = value; }
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material[] sharedMaterials = new Material[0];
		public Material sharedMaterial
		{
			get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; }
			set { if (sharedMaterials.Length == 0) sharedMaterials = new Material[1]; sharedMaterials[0] = value; }
		}
		public Material material
		{
			get
			{
				if (sharedMaterial == null) return null;
				if (!ownCopy) { sharedMaterial = new Material(sharedMaterial); ownCopy = true; }
				return sharedMaterial;
			}
			set { sharedMaterial = value; ownCopy = false; }
		}
		[NonSerialized] bool ownCopy;
	}
	public class MeshRenderer : Renderer { }

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float aspect { get { return (float)Screen.width / Screen.height; } }

		/// <summary>The enabled camera tagged MainCamera.</summary>
		public static Camera main
		{
			get
			{
				foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
				{
					Camera c = go.GetComponent<Camera>();
					if (c != null && c.enabled) return c;
				}
				return null;
			}
		}

		// x, y in 0..1 across the view, z the distance in front of the camera
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 p = transform.InverseTransformPoint(position);
			float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			if (Mathf.Abs(p.z) < 1e-6f) return new Vector3(0.5f, 0.5f, p.z);
			return new Vector3(0.5f + p.x / (p.z * t * aspect) * 0.5f, 0.5f + p.y / (p.z * t) * 0.5f, p.z);
		}
	}

	public class Light : Behaviour
	{
		public Color color = Color.white;
	}
	public class LensFlare : Behaviour { }
	public class AudioListener : Behaviour { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public bool playOnAwake = true;
		public float volume = 1f;
		public float pitch = 1f;
		public int priority = 128;
		[NonSerialized] float playingUntil = -1f;
		[NonSerialized] bool playing;

		// a clip of no known length plays until stopped, or once if it does not loop
		public bool isPlaying
		{
			get { return playing && (loop || playingUntil < 0 || Time.unscaledTime < playingUntil); }
		}
		public void Play() { PlayDelayed(0f); }
		public void PlayDelayed(float delay)
		{
			playing = true;
			playingUntil = clip != null && clip.length > 0 ? Time.unscaledTime + delay + clip.length / Mathf.Max(pitch, 0.01f) : -1f;
		}
		/// <summary>
		/// PlayOneShot makes no sound and keeps no state, whereas the engine plays the clip over
		/// the source.
		/// </summary>
		public void PlayOneShot(AudioClip oneShot) { }
		public void PlayOneShot(AudioClip oneShot, float volumeScale) { }
		public void Stop() { playing = false; }
		void Awake() { if (playOnAwake && clip != null) Play(); }
	}

	public class ParticleSystem : Component
	{
		public Color startColor = Color.white;
		public bool playOnAwake = true;
		[NonSerialized] bool playing;
		public bool isPlaying { get { return playing; } }
		public void Play() { playing = true; }
		public void Stop() { playing = false; }
		public void Clear() { }
	}
}
