using UnityEngine; 

/// <summary>
/// Base message: who published it and the name that subscribers match on.
/// </summary>
public class Notification
{ 
	private Component publisher; 
	private string name;
 
 	// The constructor. 
	public Notification(Component publisher, string name) { 
		this.publisher = publisher; 
		this.name = name; 
	} 
 
	// The "publisher" property. 
	public Component Publisher { 
		get { 
			return this.publisher; 
		} 
	} 
 
	// The "name" property. 
	public string Name { 
		get { 
			return name; 
		} 
	}
}
