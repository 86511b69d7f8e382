/*
 * After delay seconds, loads sceneName, either replacing the current scene or adding to it. In the
 * additive case it then hides canvasGroup and destroys rootObject and this object.
 */
using UnityEngine;
using System.Collections;

public class RunSceneWithDelay : MonoBehaviour {
    public float delay;
    public string sceneName;
    public bool additive;

    public GameObject rootObject;

    public CanvasGroup canvasGroup;

    public void Start()
    {
        Invoke("RunScene", delay);
    }

    void RunScene()
    {
        if (additive)
        {
            Application.LoadLevelAdditive(sceneName);
            StartCoroutine(Cleanup());
        }
        else
        {
            Application.LoadLevel(sceneName);
        }   
    }

    IEnumerator Cleanup()
    {
        // Waits for the end of the frame, then holds the transparent canvas for 0.2 seconds before
        // removing the old objects.
        yield return new WaitForEndOfFrame();

        canvasGroup.alpha = 0.0f;
        yield return new WaitForSeconds(0.2f);

        if (rootObject != null)
        {
            DestroyImmediate(rootObject);
        }
        DestroyImmediate(this.gameObject);
    }

}
