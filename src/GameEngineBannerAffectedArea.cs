/*
 * Keeps this object's RectTransform vertical offsets in step with screen changes: Start subscribes
 * to GameEngine.screenPropertiesChanged and applies once, and OnDestroy unsubscribes.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameEngineBannerAffectedArea : MonoBehaviour {

    public float x;

    public float y;

    void Start() {
        GameEngine.screenPropertiesChanged += OnBannerChanged;
        // Applies the layout now instead of waiting for the first event.
        OnBannerChanged ();
    }

    public void OnBannerChanged() {

        float top = 0;
        if (top == 0) {
            
            RectTransform rectTrans = GetComponent<RectTransform> ();


            // Zeroing both vertical offsets stretches the rect to its anchors top and bottom,
            // keeping the horizontal offsets.
            rectTrans.offsetMin = new Vector2 (rectTrans.offsetMin.x, 0);
            rectTrans.offsetMax = new Vector2 (rectTrans.offsetMax.x, 0);
    
        } else {
            RectTransform rectTrans = GetComponent<RectTransform>();
            rectTrans.offsetMax = new Vector2(rectTrans.offsetMax.x, -top);
        }

    }

    public void OnDestroy() {
        GameEngine.screenPropertiesChanged -= OnBannerChanged;
    }

}
