using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The components of type T on a root object and its children, gathered when the list is made.
/// </summary>
public class ChildComponentList<T> : IEnumerable<T> where T : Component
{
	private List<T> components;
	
	public ChildComponentList(GameObject root, bool includeInactive)
	{
		components = new List<T>(root.GetComponentsInChildren<T>(includeInactive));
	}
	
	public int Count
	{
		get { return components.Count; }
	}
	
	public T this[int index]
	{
		get { return components[index]; }
	}
	
	public IEnumerator<T> GetEnumerator()
	{
		return components.GetEnumerator();
	}
	
	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
}
