/*
 * Popup showing a reward item's text, sprite and unlock condition text from RewardManager. It
 * plays its attached AudioSource when fully visible and destroys its object 0.1 s after
 * OnAnimationDone.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardBubble : MonoBehaviour {
	public Text rewardText;
	public Text rewardCondition;
	public Image rewardImage;
	
	public void Show(RewardItem item) {
		rewardText.text = item.rewardText;
		rewardCondition.text = GameEngineSingleton<RewardManager>.Instance.GetUnlockTextForRewardItem(item);
		rewardImage.sprite = item.rewardSprite;
	}

	public void OnFullyVisible() {
		GetComponent<AudioSource>().Play();
	}

	public void OnAnimationDone() {
		Destroy(gameObject, 0.1f);
	}
}
