/*
 * Scrolls the attached ScrollRect vertically while either of two named input buttons is held,
 * moving at speed normalized units per second.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollRectController : MonoBehaviour
{
    public string scrollUp = "UIScrollUp";
    public string scrollDown = "UIScrollDown";

    public float speed;

    ScrollRect scrollRect;

    void Start()
    {
        // A ScrollRect must be on the same GameObject, or Update fails when it is used.
        scrollRect = GetComponent<ScrollRect>();
    }

    void Update()
    {
        if( GameEngineSingleton<GameEngineInput>.Instance.GetButton( scrollUp, -1 ) )
        {
            // Scaling by deltaTime keeps the scroll rate independent of frame rate; a higher
            // normalized position means closer to the top.
            scrollRect.verticalNormalizedPosition += Time.deltaTime * speed;
        }

        if( GameEngineSingleton<GameEngineInput>.Instance.GetButton( scrollDown, -1 ) )
        {
            scrollRect.verticalNormalizedPosition -= Time.deltaTime * speed;
        }
    }
}
