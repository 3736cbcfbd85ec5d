/*
 * Opens a promoted game's link when its item is tapped, and reports the tap by game name through
 * AndroidInteraction.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
public class DalbetraPushItem : MonoBehaviour {
	public GameObject Linke;
        public GameObject gamename;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
    public void ToDalbetrapush() {
        string name = gamename.GetComponent<Text>().text;
        string links = Linke.GetComponent<Text>().text;
        Debug.Log("URL:=" + links);
        WWWForm wwwf = new WWWForm();
        WWW www = new WWW(links);
        // Blocks until the request finishes, then opens the request's URL.
        while (!www.isDone) { Debug.Log("LOADING FILE: "); }
        Application.OpenURL(www.url);
        Dalbetra_Push(name);

    }
    public void Dalbetra_Push(string  str) {
        // The reported event is the game name followed by a fixed suffix.
        AndroidInteraction.Instance.ToTDmessage(str+"游戏点击查看数");
        Debug.Log(str);
    }
}
