/*
 * Keeps this object's light switched off at start when delayed activation is set with a positive
 * delay, then a coroutine turns it on after that many seconds.
 */
using UnityEngine;
using System.Collections;

public class LightController : MonoBehaviour {
    public bool delayedActivation;
    public float activationDelay;

    // Use this for initialization
    public void Start() {
        // With activation off or a zero or negative delay, the light keeps whatever state it
        // starts in.
        if (delayedActivation && activationDelay > 0)
        {
            this.light.enabled = false;
            StartCoroutine(ActivateLight());
        }
    }

    public IEnumerator ActivateLight()
    {
        yield return new WaitForSeconds(activationDelay);
        this.light.enabled = true;
    }
}
