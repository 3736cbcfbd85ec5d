using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Page dots: the first pageCount dots are shown and the current page's dot is lit.
/// </summary>
public class GameEngineScrollIndicators : MonoBehaviour
{
	public Image[] dots;
	public Color colorActive = new Color(1, 1, 1, 1);
	public Color colorInactive = new Color(1, 1, 1, 0.5f);

	public void SetPage(int page, int pageCount)
	{
		for (int i = 0; i < dots.Length; i++) {
			dots[i].gameObject.SetActive(i < pageCount);
			dots[i].color = i == page ? colorActive : colorInactive;
		}
	}
}
