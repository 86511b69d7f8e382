/*
 * Base row cell whose default reuse identifier is its runtime type name, so cells pool by concrete
 * type.
 */
using UnityEngine;

public class UITableViewCell : MonoBehaviour {
	
	public virtual string reuseIdentifier {
		get {
			return this.GetType().Name;
		}
	}
}
