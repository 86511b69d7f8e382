// Stand-in for UnityEngine.Events: UnityEvent with runtime listeners (AddListener) and persistent
// listeners (a target object and a method name, as a scene stores them; copied and remapped by
// Instantiate), and UnityEngine.SocialPlatforms.Range.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
	/// <summary>
	/// Each Invoke runs the persistent listeners first, stored as a target and a method name and
	/// looked up by reflection on every call, and then the runtime listeners added in code. Range
	/// only holds a start and a count.
	/// </summary>
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	/// <summary>A listener saved with the scene: the method is called by name on the target, with the
	/// event's arguments, or with the fixed argument when one is given.</summary>
	[Serializable]
	public class PersistentCall
	{
		public Object target;
		public string methodName;
		public bool hasArgument;
		public string stringArgument;
		public int intArgument;
		public float floatArgument;
		public bool boolArgument;
		public Object objectArgument;
		public int argumentKind;   // 0 string, 1 int, 2 float, 3 bool, 4 object

		internal object Argument
		{
			get
			{
				switch (argumentKind) { case 1: return intArgument; case 2: return floatArgument; case 3: return boolArgument; case 4: return objectArgument; default: return stringArgument; }
			}
		}
	}

	[Serializable]
	public abstract class UnityEventBase
	{
		[SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

		/// <summary>Scene data: adds a listener as the editor saves it with the scene.</summary>
		public void AddPersistentListener(Object target, string methodName)
		{
			m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName });
		}
		/// <summary>Scene data: a listener called with a fixed argument (string, int, float, bool or object).</summary>
		public void AddPersistentListener(Object target, string methodName, object argument)
		{
			PersistentCall call = new PersistentCall { target = target, methodName = methodName, hasArgument = true };
			if (argument is int) { call.argumentKind = 1; call.intArgument = (int)argument; }
			else if (argument is float) { call.argumentKind = 2; call.floatArgument = (float)argument; }
			else if (argument is bool) { call.argumentKind = 3; call.boolArgument = (bool)argument; }
			else if (argument is Object) { call.argumentKind = 4; call.objectArgument = (Object)argument; }
			else call.stringArgument = (string)argument;
			m_PersistentCalls.Add(call);
		}

		protected void InvokePersistent(object[] args)
		{
			foreach (PersistentCall call in m_PersistentCalls.ToArray())
			{
				if (Object.IsNull(call.target) || string.IsNullOrEmpty(call.methodName)) continue;
				object[] callArgs = call.hasArgument ? new object[] { call.Argument } : args;
				MethodInfo method = FindMethod(call.target.GetType(), call.methodName, callArgs);
				if (method == null)
				{
					Debug.LogError("Missing method " + call.methodName + " on " + call.target.GetType().Name);
					continue;
				}
				object[] pass = method.GetParameters().Length == 0 ? null : callArgs;
				try { method.Invoke(call.target, pass); }
				catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			}
		}

		static MethodInfo FindMethod(Type type, string name, object[] args)
		{
			for (Type t = type; t != null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name) continue;
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == args.Length && Array.TrueForAll(ps, p => args[p.Position] == null || p.ParameterType.IsInstanceOfType(args[p.Position]))) return m;
				}
			for (Type t = type; t != null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length == 0) return m;
			return null;
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		[NonSerialized] List<UnityAction> listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) { listeners.Add(call); }
		public void RemoveListener(UnityAction call) { listeners.Remove(call); }
		public void RemoveAllListeners() { listeners.Clear(); }
		public void Invoke()
		{
			InvokePersistent(new object[0]);
			foreach (UnityAction a in listeners.ToArray()) a();
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		[NonSerialized] List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }
		public void RemoveAllListeners() { listeners.Clear(); }
		public void Invoke(T0 arg0)
		{
			InvokePersistent(new object[] { arg0 });
			foreach (UnityAction<T0> a in listeners.ToArray()) a(arg0);
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0, T1> : UnityEventBase
	{
		[NonSerialized] List<UnityAction<T0, T1>> listeners = new List<UnityAction<T0, T1>>();
		public void AddListener(UnityAction<T0, T1> call) { listeners.Add(call); }
		public void RemoveListener(UnityAction<T0, T1> call) { listeners.Remove(call); }
		public void RemoveAllListeners() { listeners.Clear(); }
		public void Invoke(T0 arg0, T1 arg1)
		{
			InvokePersistent(new object[] { arg0, arg1 });
			foreach (UnityAction<T0, T1> a in listeners.ToArray()) a(arg0, arg1);
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public struct Range
	{
		public int from;
		public int count;
		public Range(int fromValue, int valueCount) { from = fromValue; count = valueCount; }
	}
}
