// Stand-in for the Unity engine's trigger contacts: each frame, colliders of active objects that
// overlap (from their world positions and sizes), one of them a trigger, get OnTriggerEnter on
// both objects when they begin to touch and OnTriggerExit when they part.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		internal static readonly List<Collider> all = new List<Collider>();
		public Collider() { all.Add(this); }

		// world-space box: min and max corners
		internal virtual void Bounds(out Vector3 min, out Vector3 max) { min = max = transform.position; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
		internal override void Bounds(out Vector3 min, out Vector3 max)
		{
			Vector3 c = transform.TransformPoint(center), s = Vector3.Scale(transform.lossyScale, size) * 0.5f;
			s = new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
			min = c - s; max = c + s;
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		internal override void Bounds(out Vector3 min, out Vector3 max)
		{
			Vector3 c = transform.TransformPoint(center), l = transform.lossyScale;
			float r = radius * Mathf.Max(Mathf.Abs(l.x), Mathf.Max(Mathf.Abs(l.y), Mathf.Abs(l.z)));
			min = c - Vector3.one * r; max = c + Vector3.one * r;
		}
	}

	public static class Physics
	{
		static readonly HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();

		static bool Live(Collider c) { return !Object.IsNull(c) && c.enabled && c.gameObject.activeInHierarchy && !c.gameObject.isAsset; }

		internal static void Step()
		{
			Collider.all.RemoveAll(c => Object.IsNull(c));
			List<Collider> live = Collider.all.FindAll(Live);
			HashSet<KeyValuePair<Collider, Collider>> now = new HashSet<KeyValuePair<Collider, Collider>>();
			for (int i = 0; i < live.Count; i++)
				for (int j = i + 1; j < live.Count; j++)
				{
					Collider a = live[i], b = live[j];
					if (!(a.isTrigger || b.isTrigger) || a.gameObject == b.gameObject) continue;
					Vector3 amin, amax, bmin, bmax;
					a.Bounds(out amin, out amax);
					b.Bounds(out bmin, out bmax);
					if (amin.x <= bmax.x && bmin.x <= amax.x && amin.y <= bmax.y && bmin.y <= amax.y && amin.z <= bmax.z && bmin.z <= amax.z)
						now.Add(new KeyValuePair<Collider, Collider>(a, b));
				}
			foreach (KeyValuePair<Collider, Collider> p in now)
				if (!touching.Contains(p)) Contact(p, "OnTriggerEnter");
			foreach (KeyValuePair<Collider, Collider> p in new List<KeyValuePair<Collider, Collider>>(touching))
				if (!now.Contains(p) && Live(p.Key) && Live(p.Value)) Contact(p, "OnTriggerExit");
			touching.Clear();
			touching.UnionWith(now);
		}

		// the first handler may deactivate or destroy either object, so both are checked again
		static void Contact(KeyValuePair<Collider, Collider> p, string message)
		{
			if (Live(p.Key) && Live(p.Value)) p.Key.gameObject.SendMessage(message, p.Value, SendMessageOptions.DontRequireReceiver);
			if (Live(p.Key) && Live(p.Value)) p.Value.gameObject.SendMessage(message, p.Key, SendMessageOptions.DontRequireReceiver);
		}
	}
}
