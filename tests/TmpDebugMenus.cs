using System.Linq;
using UnityEngine;
public class TmpDebugMenus
{
	[Xunit.Fact]
	public void Dump()
	{
		TestWorld.Start("Loading");
		TestWorld.Do("MenuMain OnPlayClicked");
		TestWorld.Do("MenuButtonGameModeReward OnClicked");
		var m = Host.FindAny("MenuReward").GetComponent<MenuReward>();
		foreach (Transform t in m.scrollRect.content) {
			var n = t.GetComponent<NodeRewardItem>();
			System.Console.WriteLine("ROW " + n.rewardItem.name + " " + n.rewardItem.unlocked + " " + string.Join(",", n.actionButtons.Where(b => b.gameObject.activeSelf).Select(b => b.name)) + " videos=" + n.labelVideosLeft.text);
		}
		System.Console.WriteLine(TestWorld.Screen());
		var row = m.scrollRect.content.Cast<Transform>().Select(t => t.GetComponent<NodeRewardItem>()).First(r => r.rewardItem.name == "GameModeSeason");
		row.OnVideoWatchClicked();
		System.Console.WriteLine("CALLS " + string.Join(";", UnityEngine.StandIn.AndroidPlugin.Calls) + " isshow=" + AndroidInteraction.Instance.isshowcido + " type=" + AndroidInteraction.videoType);
		UnityEngine.StandIn.AndroidPlugin.AnswerVideoSuccess();
		System.Console.WriteLine("W " + row.rewardItem.videosWatched + " " + (MenuReward.instance == m));
	}
}
