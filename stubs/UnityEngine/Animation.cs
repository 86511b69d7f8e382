// Stand-in for the Unity engine's Animator: no animation curves, only what scene data gives for
// each clip (name, length, the bool or trigger that starts it, events sent to the animator's
// object at their times). The engine's frame loop advances the playing clips.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Serializable]
	public class AnimationEvent
	{
		public float time;
		public string functionName;
		public string stringParameter;
	}

	/// <summary>Scene data: a clip of an animator's controller.</summary>
	[Serializable]
	public class AnimatorClip
	{
		public string name;
		public float length;
		public string startParameter;
		public bool loop;
		public List<AnimationEvent> events = new List<AnimationEvent>();
	}

	public class Animator : Behaviour
	{
		public float speed = 1f;
		public List<AnimatorClip> clips = new List<AnimatorClip>();
		[NonSerialized] readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		[NonSerialized] readonly Dictionary<AnimatorClip, float> playing = new Dictionary<AnimatorClip, float>();
		static readonly List<Animator> animators = new List<Animator>();

		void OnEnable() { animators.Add(this); }
		void OnDisable() { animators.Remove(this); }

		public void SetBool(string name, bool value)
		{
			bools[name] = value;
			foreach (AnimatorClip clip in clips)
				if (clip.startParameter == name)
				{
					if (value && !playing.ContainsKey(clip)) playing[clip] = 0f;
					else if (!value) playing.Remove(clip);
				}
		}
		public void SetTrigger(string name)
		{
			foreach (AnimatorClip clip in clips)
				if (clip.startParameter == name) playing[clip] = 0f;
		}

		internal static void StepAll()
		{
			foreach (Animator a in animators.ToArray())
				if (a.isActiveAndEnabled) a.Step(Time.deltaTime * a.speed);
		}

		void Step(float dt)
		{
			foreach (AnimatorClip clip in new List<AnimatorClip>(playing.Keys))
			{
				float from = playing[clip], to = from + dt;
				foreach (AnimationEvent e in clip.events)
					if (e.time >= from && e.time < to || (from == 0 && e.time == 0 && dt > 0))
						gameObject.SendMessage(e.functionName, e.stringParameter, SendMessageOptions.DontRequireReceiver);
				if (to >= clip.length && clip.length > 0)
				{
					if (clip.loop) playing[clip] = to - clip.length;
					else playing.Remove(clip);
				}
				else playing[clip] = to;
			}
		}
	}
}
