/*
 * Scales this RectTransform uniformly by the scaleValue of the AspectConfig that matches the
 * screen's width-to-height ratio, falling back to defaultScaleValue when none matches. The check
 * runs once, at Start.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIAspectScaler : MonoBehaviour {
    public AspectConfig[] configurations;
    public float defaultScaleValue = 1f;
    
    private RectTransform rectXform;
    private float aspect;

    public void Awake() {
        rectXform = GetComponent<RectTransform>();
    }

    public void Start() {
        UpdateViewIfNeeded();
    }

    private void UpdateViewIfNeeded() {
        var screenMaxDimension = (float)Screen.width;
        var screenMinDimension = (float)Screen.height;

        // The cached aspect starts at 0, so for any nonzero screen width the first run applies a
        // scale.
        var aspectNow = (screenMinDimension != 0) ? (screenMaxDimension / screenMinDimension) : 1f;
        if (aspectNow != aspect) {
            aspect = screenMaxDimension / screenMinDimension;

            var scaleValue = defaultScaleValue;

            foreach (var config in configurations) {
                // A config matches when it is within 0.0001 of the screen ratio, and a later match
                // overrides an earlier one. For example, a 1920x1080 screen gives about 1.7778 and
                // matches a 16 by 9 config.
                if (Mathf.Abs(aspect - config.AspectRatio) < 0.0001f) {
                    scaleValue = config.scaleValue;
                }
            }

            if (rectXform != null) {
                rectXform.localScale = new Vector3(scaleValue, scaleValue, scaleValue);
            }
        }
    }
}

[Serializable]
public class AspectConfig {
    public float screenWidth;
    public float screenHeight;

    public float scaleValue;

    private float aspectRatio;

    public float AspectRatio {
        get {
            // A zero height yields 1 rather than dividing by zero.
            return (screenHeight != 0) ? (screenWidth / screenHeight) : 1f;
        }
    }
}
