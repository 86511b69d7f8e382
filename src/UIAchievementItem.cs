using UnityEngine;
using UnityEngine.UI;

public class UIAchievementItem : MonoBehaviour {
    [SerializeField]
    private Achievement achievement;
    [SerializeField]
    private Image iconImage;
    [SerializeField]
    private CanvasGroup infoGroup;

    private bool selected;

    public Achievement Achievement {
        get {
            return achievement;
        }
        set {
            achievement = value;
            UpdateView();
        }
    }

    public bool Selected {
        get {
            return selected;
        }
        set {
            // Setting the property always redraws, even when the value is unchanged.
            selected = value;
            UpdateView();
        }
    }

    public void Awake() {
        // Each item greys its own copy of the icon's material, not the one the images share.
        if (iconImage != null) iconImage.material = new Material(iconImage.material);
        UpdateView();
    }

    public void UpdateView() {
        if (iconImage != null && achievement != null) {
            // Percent 0 gives an effect amount of 1 and 100 gives 0, so a half-done achievement
            // (50) sets 0.5. This writes to the item's own copy of the image's material.
            iconImage.material.SetFloat("_EffectAmount", 1 - (achievement.Percent * 0.01f));
        }

        if (infoGroup != null) {
            infoGroup.alpha = selected ? 1 : 0;
        }
    }
}
