/*
 * Shows a frames-per-second reading in the sibling UI Text, recomputed about updateRate times per
 * second from the frames counted over the elapsed time.
 */
using UnityEngine;
using System.Collections;

public class ShowFPS : MonoBehaviour {
    int frameCount;
    float dt,fps;
    float invRate;
    public float updateRate = 4f;  // 4 updates per sec.
	UnityEngine.UI.Text label;

    // Use this for initialization
   void Start () {
		label = GetComponent<UnityEngine.UI.Text>();

		if(label == null)
		{
			Debug.Log("FPS counter needs a UILabel component!");
			enabled = false;
			return;
		}

		invRate = 1 / updateRate;
	}

	public void Update() {
		frameCount++;
		dt += Time.deltaTime;
		if(dt > invRate )
		{
			// Example: 30 frames over 0.26 s with invRate 0.25 gives about 115 FPS, and
			// subtracting invRate carries the 0.01 s surplus into the next window.
			fps = frameCount / dt ;
			frameCount=0;
			dt -= invRate;
		}

		label.text = System.String.Format("{0:F2} FPS",fps);
	}

	IEnumerator FPS() {
		for(;;){
			++frameCount;
			dt += Time.deltaTime;
			
			if( dt > invRate ){
				fps = frameCount / dt ;
				frameCount = 0;
				dt -= invRate;
			}
			
			label.text = System.String.Format("{0:F2} FPS",fps);
			
			yield return new WaitForSeconds(0f);
		}
	}
}
