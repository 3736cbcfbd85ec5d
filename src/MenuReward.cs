/*
 * Builds and maintains the rewards list screen. On open it clears the scroll content, sorts the
 * reward manager's items and instantiates one NodeRewardItem row per item, giving each row a back
 * reference to this menu. Later refreshes (Simulate, UpdateItems, UpdateItemActiveState) walk the
 * existing rows instead of rebuilding them. A row stores a handler in onADReward before showing a
 * rewarded ad, and OnWatched invokes it. A purchase listener is attached on open and detached on
 * close, and each purchase refreshes the rows after a one-second delay.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class MenuReward : Menu {
    public NodeRewardItem prefabNodeRewardItem;
    public GameEngineScrollView scrollView;
    public UnityEngine.UI.ScrollRect scrollRect;
    public Menu menuGameModeSelect;
    public GameObject noVideoText;
    MenuManager menuManager;
    /// <summary>
    /// Set in Awake, giving other code static access to the most recently awakened instance of this
    /// menu.
    /// </summary>
    public static MenuReward instance;

    /// <summary>
    /// Use this for initialization. Good for initializing objects before the game starts.
    /// </summary>
    public override void Awake() {
        base.Awake();
        instance = this;
        menuManager = GameObject.Find("MenuManager").GetComponent<MenuManager>(); 
    }

    /// <summary>
    /// Sort reward items. Locked always comes first, by default. Unlocked items come after.
    /// </summary>
    public int SortRewardItems(RewardItem item1, RewardItem item2) {
        // Three-level ordering: locked before unlocked, then active before inactive, then
        // activatable before not, and ties return 0. Example: a locked item sorts before an
        // unlocked active one because the first test decides. List.Sort is not stable, so fully
        // tied items may change order between opens.
        if (item1.unlocked == false && item2.unlocked == true) return -1;
        if (item1.unlocked == true && item2.unlocked == false) return 1;

        if (item1.active == true && item2.active == false) return -1;
        if (item1.active == false && item2.active == true) return 1;

        if (item1.rewardIsActivatable == true && item2.rewardIsActivatable == false) return -1;
        if (item1.rewardIsActivatable == false && item2.rewardIsActivatable == true) return 1;

        return 0;
    }

    /// <summary>
    /// Raises the menu open event.
    /// </summary>
    public override void OnMenuOpen() {

        // Marks the visit in persistent storage; OnBackClicked saves it.
        GameEngineSingleton<GameEngineStorage>.Instance.plist.setBool("HasVisitedRewardsMenu", true);

        base.OnMenuOpen();

        // Destroy all previously existing node items by accessing the scroll content and destroying all children
        GameEngineMisc.DestroyChildGameObjects(scrollRect.content.transform, true, true, true);

        // Create node items for each reward
        List<RewardItem> rewardItems = GameEngineSingleton<RewardManager>.Instance.rewardItems;
        // Rows are created in list order, so this sort decides the on-screen order.
        rewardItems.Sort(SortRewardItems);
        bool first = true;
        foreach (RewardItem rewardItem in rewardItems) {
            NodeRewardItem nodeRewardItem = (GameObject.Instantiate(prefabNodeRewardItem.gameObject, Vector3.zero, Quaternion.identity) as GameObject).GetComponent<NodeRewardItem>();
            nodeRewardItem.rewardMenu = this;
            nodeRewardItem.transform.SetParent(scrollRect.content, false);
            nodeRewardItem.SetRewardItem(rewardItem);
            // Only the first row's three buttons become the menu's initial selectables; with an
            // empty reward list initialSelectables is left as it was.
            if (first == true) {
                initialSelectables = new List<UnityEngine.UI.Selectable>();

                initialSelectables.Add(nodeRewardItem.buttonWatchVideo);
                initialSelectables.Add(nodeRewardItem.buttonRewardOnOffState);
                initialSelectables.Add(nodeRewardItem.buttonForFocusNavigation);

                first = false;

            }
        }

        // Opening this menu counts as seeing any new reward, so the flag is cleared.
        GameEngineSingleton<RewardManager>.Instance.isNewRewardAvailable = false;

        // Paired with the removal in OnMenuClose; each open adds one handler, so opens and closes
        // must alternate or purchases trigger duplicate refreshes.
        GameEngineInAppPurchase.productPurchasedEvent += OnProductPurchased;
    }

    /// <summary>
    /// Raises the menu opened event.
    /// </summary>
    public override void OnMenuOpened() {
        base.OnMenuOpened();
        // Each visit starts at normalized position 1.0 instead of wherever the previous visit left
        // the list.
        scrollView.verticalNormalizedPosition = 1.0f;
    }

    /// <summary>
    /// Raises the back clicked event.
    /// </summary>
    public void OnBackClicked() {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();

        // Saves before leaving so the visited flag and reward changes made on this screen persist.
        GameEngineSingleton<GameEngineStorage>.Instance.Save();
        menuManager.ShowMenu(menuGameModeSelect, true, - 1.0f);
    }

    /// <summary>
    /// Simulate the specified type.
    /// </summary>
    public void Simulate(int type) {
        // Type -1 is a reset: every counter keyed by a RewardConditionType name is set to 0, and
        // every item is locked, deactivated and has its watched-video count cleared. Any other
        // value is cast to the enum and counted once; for example, Simulate(2) records one event
        // of the condition whose value is 2.
        if (type == -1) {
            string[] names = System.Enum.GetNames(typeof(RewardConditionType));
            foreach (string name in names) {
                GameEngineSingleton<GameEngineStorage>.Instance.plist.setInt(name, 0);
            }
            List<RewardItem> rewardItems = GameEngineSingleton<RewardManager>.Instance.rewardItems;
            foreach (RewardItem rewardItem in rewardItems) {

                rewardItem.unlocked = false;
                rewardItem.active = false;
                rewardItem.videosWatched = 0;
            }

        } else {
            GameEngineSingleton<RewardManager>.Instance.AccountForReward((RewardConditionType)type);
        }
        // Rows are refreshed in place, keeping their order; every content child is assumed to
        // carry a NodeRewardItem.
        foreach (Transform child in scrollRect.content.transform) {
            NodeRewardItem nodeRewardItem = child.GetComponent<NodeRewardItem>();
            nodeRewardItem.SetRewardItem(nodeRewardItem.rewardItem);
        }
    }

    /// <summary>
    /// Updates the node.
    /// </summary>
    public void UpdateItemActiveState(RewardItem item) {
        foreach (Transform child in scrollRect.content.transform) {
            NodeRewardItem nodeRewardItem = child.GetComponent<NodeRewardItem>();
            // Matches by reference, so only rows showing this exact RewardItem instance are
            // updated.
            if (nodeRewardItem.rewardItem == item) {
                nodeRewardItem.UpdateActiveState();
            }
        }
    }
    public override void OnMenuClose() {
        base.OnMenuClose();
        // Detaches the listener added in OnMenuOpen.
        GameEngineInAppPurchase.productPurchasedEvent -= OnProductPurchased;
    }

    public void UpdateItems() {
        foreach (Transform child in scrollRect.content.transform) {
            NodeRewardItem nodeRewardItem = child.GetComponent<NodeRewardItem>();
            nodeRewardItem.SetRewardItem(nodeRewardItem.rewardItem);
        }
    }

    public void OnProductPurchased(string productId) {
        // Invoke looks the method up by name after one second, so renaming UpdateItems breaks this
        // without a compile error.
        Invoke("UpdateItems", 1.0f);
    }
    public void NoVideoReward_show(string s)
    {
        GameEngineSingleton<GameEngineAudio>.Instance.PlayBackgroundMusic();
        noVideoText.SetActive(true);
        // Drops any pending row handler so that a later OnWatched does not credit the row that
        // asked for this video.
        onADReward = null;
        // The text is hidden again 1.5 seconds later through a name-based Invoke.
        Invoke("NoVideoreward_hide", 1.5f);
    }
    public void NoVideoreward_hide()
    {
        noVideoText.SetActive(false);
    }
    public Action onADReward;
    public void OnWatched(string s)
    {
        GameEngineSingleton<GameEngineAudio>.Instance.PlayBackgroundMusic();
        // Runs the handler that the clicked row stored before showing the ad;
        // NodeRewardItem.OnVideoWatched credits the video and clears the handler.
        onADReward();
    }
}
