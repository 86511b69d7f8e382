using UnityEngine;

public class SimpleBillboard : MonoBehaviour {
	private UnityEngine.Camera cameraToLookAt;
	// Update is called once per frame
	public void Update () {

		UnityEngine.Camera curCamera = Camera.main;
		// The turn is skipped when no camera is tagged MainCamera.
		if (curCamera) {
			transform.LookAt(curCamera.transform);
		}
	}
}
