/*
 * A selectable season logo; its selected flag switches the logo between full and 20 percent
 * opacity.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelSeasonSmallPreviewNode : MonoBehaviour {
    [HideInInspector]
    public Button button;
    Image imageLogo;

    SeasonDefinition seasonDefinition_;
    public SeasonDefinition seasonDefinition {
        get { return seasonDefinition_; }
        set {
            seasonDefinition_ = value;
            imageLogo.sprite = seasonDefinition_.spriteLogo;
        }
    }

    bool selected_;
    public bool selected {
        get { return selected_; }
        set {
            selected_ = value;
            // Keeps the colour's RGB and changes only the alpha.
            imageLogo.color = new Color(imageLogo.color.r, imageLogo.color.g, imageLogo.color.b, selected_ ? 1.0f : 0.2f);
        }
    }

    /// <summary>
    /// Awake is called when the script instance is being loaded.
    /// </summary>
    public void Awake() {
        // Both components must be fetched before selected or seasonDefinition is set, because
        // their setters use imageLogo. The node starts unselected.
        button = GetComponent<Button>();
        imageLogo = GetComponent<Image>();
        selected = false;
    }
}
