/*
 * Displays one reward in the rewards list and handles that row's buttons. SetRewardItem rebuilds
 * the whole row from its RewardItem: it hides every action button and shows at most one unlock or
 * toggle control. It then resets the progress bar to zero width so that Update can grow it toward
 * the manager's percentage and fade it out once the reward is unlocked at 100. Button handlers
 * change flags on the RewardItem and call SetRewardItem again to redraw. The owning MenuReward
 * supplies rewardMenu, relays ad completion through its onADReward delegate and lets
 * OnActivateClicked refresh other rows in the same group.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Runtime.InteropServices;

public class NodeRewardItem : MonoBehaviour {
    public Image imagePreview;
    public Text labelName;
    public Text labelDescription;
    public Text labelUnlock;
    public Image imageProgressBar;
    public Image imageProgressFrame;
    public Sprite spriteRewardOn;
    public Sprite spriteRewardOff;
    public Button buttonWatchVideo;
    public Button buttonRewardOnOffState;
    public Button buttonForFocusNavigation;
    public Button buttonLikeTwitter;
    public Button buttonLikeFacebook;
    public Button buttonRate;
    public Text labelVideosLeft;
    [HideInInspector]
    public RewardItem rewardItem;
    [HideInInspector]
    public MenuReward rewardMenu;
    /// <summary>
    /// Full bar width, read once in Awake from the bar's starting size, so the bar must be at full
    /// width in the prefab.
    /// </summary>
    [HideInInspector]
    float maxProgressWidth;
    /// <summary>
    /// progress is the target percentage from RewardManager, and setProgress is the percentage
    /// currently drawn while Update animates toward it.
    /// </summary>
    [HideInInspector]
    float progress, setProgress;
    /// <summary>
    /// Each row's Awake overwrites this, so it refers to the most recently created row.
    /// </summary>
    public static NodeRewardItem instance;

    /// <summary>
    /// True while the progress frame is fading out after a completed unlock.
    /// </summary>
    bool fadeOut;

    [DllImport("__Internal")]
    static extern int _VideoShow();

    [DllImport("__Internal")]
    static extern int _IfReward();

    CanvasGroup canvasProgressBar;
    Image image;

    public Button[] actionButtons;

    /// <summary>
    /// Raises the awake event.
    /// </summary>
    public void Awake() {
        instance = this;
        maxProgressWidth = imageProgressBar.rectTransform.rect.width;
        canvasProgressBar = imageProgressFrame.GetComponent<CanvasGroup>();
        image = GetComponent<Image>();
    }

    /// <summary>
    /// Set the specified data.
    /// </summary>
    public void SetRewardItem(RewardItem item) {

        image.color = item.rewardNodeColorOverride;

        // Cancels any fade in progress and restores full opacity, since an earlier fade may have
        // hidden the frame.
        fadeOut = false;
        canvasProgressBar.alpha = 1.0f;

        rewardItem = item;
        imageProgressFrame.gameObject.SetActive(true);

        labelName.text = item.rewardText.ToUpper();
        labelDescription.text = item.rewardDescription;
        if (item.rewardSprite != null) {
            imagePreview.sprite = item.rewardSprite;
        }

        // Every action button starts hidden. The branches below show at most one, in priority
        // order: toggle for unlocked items, then Facebook like, Twitter like, rating, then video.
        foreach (Button button in actionButtons) button.gameObject.SetActive(false);

        // An unlocked reward that cannot be toggled shows none of these buttons.
        if (item.unlocked) {

            // Reward has been unlocked, so offer a way of activating the reward.
            if (item.rewardIsActivatable == true) {
                buttonRewardOnOffState.gameObject.SetActive(true);
                UpdateActiveState();
            }

        } else if (item.unlockableByFacebook) {

            // Offer unlock by liking our facebook page
            buttonLikeFacebook.gameObject.SetActive(true);

        } else if (item.unlockableByTwitter) {

            // Offer unlock by liking us on twitter
            buttonLikeTwitter.gameObject.SetActive(true);

        } else if (item.unlockableByRating) {

            // Offer unlock by rating
            buttonRate.gameObject.SetActive(true);

        } else if (item.rewardUnlockableByVideos > 0 && GameEngine.buildConfiguration.videosSupported == true && GameEngineSingleton<GameEngineStorage>.Instance.appFirstInstallType == GameEngineStorage.InstallType.FREE) {

            // Offer to unlock by watching videos
            buttonWatchVideo.gameObject.SetActive(true);
            // The label shows videosToWatchLeft, with a separate fixed text when exactly one video
            // remains.
            if (item.videosToWatchLeft == 1) {
                labelVideosLeft.text = "还剩1场视频";
            } else {
                labelVideosLeft.text = "还剩" + item.videosToWatchLeft + " 场视频";
            }

        }

        // Handle progress bar and the label that describes it
        if (item.conditions.Length == 0) {
            // No progress bar can be displayed for this item, because it is either already unlocked or because it uses special conditions for unlocking.
            imageProgressFrame.gameObject.SetActive(false);
        }
        // The unlock text is refreshed even when the progress frame is hidden.
        labelUnlock.text = GameEngineSingleton<RewardManager>.Instance.GetUnlockTextForRewardItem(item);
        // The bar restarts at zero width on every refresh, so each redraw replays the fill
        // animation toward progress.
        setProgress = 0.0f;
        imageProgressBar.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 0.0f);
        progress = GameEngineSingleton<RewardManager>.Instance.GetUnlockProgressForRewardItem(item);

        // Determine whether all the buttons are hidden
        bool show = false;
        // Looks for any visible action button other than the focus-navigation one; if none is
        // found, that button is shown so the row can still take focus.
        foreach (Button button in actionButtons) {
            if (button == buttonForFocusNavigation) continue;
            if (button.gameObject.activeSelf == true) {
                show = true;
                break;
            }
        }
        if (show == false) {
            buttonForFocusNavigation.gameObject.SetActive(true);
        }

        // If any of the buttons are not active, select the first one that is active
        bool ok = false;
        // If the input selection is one of this row's buttons that has just been hidden, selection
        // moves to the first active button in actionButtons order, and ok stops both loops after
        // one move. A selection outside this row is left alone.
        foreach (Button button in actionButtons) {
            if (ok == true) break;
            if (GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject == button.gameObject && GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject.activeSelf == false) {
                foreach (Button b in actionButtons) { 
                    if (b.gameObject.activeSelf == true) {
                        ok = true;
                        GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = b.gameObject;
                        break;
                    }
                }
            }
        }
    }

    public void UpdateActiveState() {
        // Reads rewardItem, so SetRewardItem must have run first.
        if (rewardItem.active == true) {
            buttonRewardOnOffState.image.sprite = spriteRewardOn;
        } else {
            buttonRewardOnOffState.image.sprite = spriteRewardOff;
        }
    }
    void Update() {
        // Animate progress bars
        if (progress != setProgress) {
            setProgress += 50.0f * Time.deltaTime;
            if (setProgress > progress) setProgress = progress;
            float p = maxProgressWidth / 100.0f * setProgress;
            imageProgressBar.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, p);
        } else if (fadeOut) {
            // Alpha drops by 1 per second, so the fade takes about one second before the frame is
            // deactivated.
            canvasProgressBar.alpha -= Time.deltaTime;
            if (canvasProgressBar.alpha <= 0.0f) {
                canvasProgressBar.alpha = 0.0f;
                imageProgressFrame.gameObject.SetActive(false);
                fadeOut = false;
            }
        } else if (imageProgressFrame.gameObject.activeSelf == true && progress == 100.0f && rewardItem.unlocked == true) {
            fadeOut = true;
        }
    }

    /// <summary>
    /// Updates the item.
    /// </summary>
    public void UpdateItem() {
        SetRewardItem(rewardItem);
    }

    /// <summary>
    /// Raises the clicked like event.
    /// </summary>
    public void OnLikeFacebook() {
        // The redraw shows whatever unlocked state the item reports after this flag changes.
        rewardItem.likedFacebook = true;
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
        SetRewardItem(rewardItem);
    }

    /// <summary>
    /// Raises the clicked like event.
    /// </summary>
    public void OnLikeTwitter() {
        rewardItem.likedTwitter = true;
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
        SetRewardItem(rewardItem);
    }

    /// <summary>
    /// Raises the rate app event.
    /// </summary>
    public void OnRateApp() {
        rewardItem.rated = true;
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
        SetRewardItem(rewardItem);
    }

    public void OnVideoWatched() {
        // Counts one watched video, redraws the row with the new count, then clears the handler so
        // a later ad result is not credited again.
        rewardItem.videosWatched++;
        SetRewardItem(rewardItem);
        rewardMenu.onADReward = null;
    }

    /// <summary>
    /// Raises the video watch clicked event.
    /// </summary>
    public void OnVideoWatchClicked() {
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
        Debug.Log("playRewardVideo");
        // When this flag is false no ad is shown: the click only clears the handler and sets the
        // flag, so the next click shows one.
        if (AndroidInteraction.Instance.isshowcido) 
        {            
            AndroidInteraction.videoType = "video_reward";
            // Replaces any earlier handler, so one reward credits only the row clicked last.
            rewardMenu.onADReward = OnVideoWatched;
            // Music is stopped before the ad; MenuReward.OnWatched or NoVideoReward_show restarts
            // it.
            GameEngineSingleton<GameEngineAudio>.Instance.StopBackgroundMusic();
            AndroidInteraction.Instance.ShowVideolAd();
        }
        else {
            rewardMenu.onADReward = null;
            AndroidInteraction.Instance.isshowcido = true;
        }
    }

    public void SuccesVideo() {
        // Appends to the delegate rather than replacing it, so any handler already stored also
        // runs.
        rewardMenu.onADReward += OnVideoWatched;
    }

    /// <summary>
    /// Raises the activate clicked event.
    /// </summary>
    public void OnActivateClicked() {
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
        // Flips the state and updates this row's sprite at once.
        rewardItem.active = !rewardItem.active;

        UpdateActiveState();

        // Group exclusivity applies only when an item with a tag is turned on. Every other item
        // with the same non-empty tag is turned off, and rows are redrawn only for those that were
        // on. Example: activating A while B in the same group is active turns B off and redraws
        // B's row; untagged items are never touched.
        if (rewardItem.active == true && string.IsNullOrEmpty(rewardItem.rewardGroupTag) == false) {

            // Supports only one active item per group
            foreach (RewardItem item in GameEngineSingleton<RewardManager>.Instance.rewardItems) {
                if (item == this.rewardItem) continue;
                if (string.IsNullOrEmpty(item.rewardGroupTag) == false && item.rewardGroupTag == this.rewardItem.rewardGroupTag) {
                    if (item.active == true) {
                        item.active = false;
                        rewardMenu.UpdateItemActiveState(item);
                    } else {
                        item.active = false;
                    }
                }
            }

        }
    }
}
