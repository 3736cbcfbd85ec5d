/*
 * Links the game to an Android activity for ads and click events, copies or reads streaming-asset
 * files, and fills a paged promotion panel from a downloaded game list. Awake keeps the object
 * across scenes, stores the Java instance in the static _plugin that every ad and event call uses,
 * and starts Dalbetra_push, which builds item pages and page-dot buttons under scene objects found
 * by name. ShowVideolAd marks a video in progress, and ShowVideolSuccess and ShowVideolFail route
 * the result by the static videoType and then clear it. GetChannel loads that channel's ad
 * settings, and changeclo recolours the dots using the count set through changecolcc.
 */
using System.Collections;
using UnityEngine;
using System.IO;
using SimpleJSON;
using System;
using LitJson;
using System.Collections.Generic;
using UnityEngine.UI;

public class AndroidInteraction :MonoBehaviour {
	/// <summary>
	/// Java object from MainActivity.getInstance; it is null until GetAndroidInstance runs in
	/// Awake, and every ad and event call goes through it.
	/// </summary>
	public static AndroidJavaObject _plugin;
	/// <summary>
	/// Selects the branch of the remote config that LoadChannelSetting reads.
	/// </summary>
	public static string channel = string.Empty;
    /// <summary>
    /// Remote config whose Android section holds ad settings per channel.
    /// </summary>
    public static string url = "http://config.example/configproject/StickmanBasketball2017/StickmanBasketball2017.json";
    public static AndroidInteraction pInstance;
	/// <summary>
	/// Kept as strings: set from the config, set to "0" when the download fails, and null until
	/// LoadChannelSetting ends.
	/// </summary>
	public static string adLock;
	public static string interProbability;
	/// <summary>
	/// The video callbacks act only on "video_reward" or "video_season"; any other value, null
	/// included, is logged and cleared.
	/// </summary>
	public static string videoType;

    public GameObject ButtonCanvas;
    public GameObject ButtonCanvas_x;
    /// <summary>
    /// Page count, 1 to 3, chosen from the item count in Dalbetra_push; it is also the grid's
    /// constraint count.
    /// </summary>
    public int DalbetraP;
    /// <summary>
    /// Dot count set through changecolcc; changeclo handles 1, 2 or 3.
    /// </summary>
    public int change;
    /// <summary>
    /// True means the next Showdalbetrapush call opens the panel; each call flips it.
    /// </summary>
    public bool ishow=true;
    /// <summary>
    /// False from ShowVideolAd until either video callback runs.
    /// </summary>
    public bool isshowcido=true;
    /// <summary>
    /// 测试数据
    /// </summary>
    private string fileName = "测试数据";

    public static AndroidInteraction Instance {
        get {
            //如果单例对象为 null，则通过FindObjectOfType方法来判断场景中是否存在实例对象，如果存在，则直接将其赋值给 pInstance
            if (AndroidInteraction.pInstance == null) {
                AndroidInteraction.pInstance = FindObjectOfType <AndroidInteraction>();
            }
            // Still null when the scene holds no AndroidInteraction.
            return AndroidInteraction.pInstance;
        }
    }

    void Awake() {

        // Keeps this object, and so the coroutine and the callback target, across scene loads.
        DontDestroyOnLoad(this);
        GetAndroidInstance();
        StartCoroutine(Dalbetra_push());
        // A scene object named Canvas must exist, or .gameObject on the null Find result throws;
        // sorting order 0 is the panel's closed state.
        GameObject mycanvas = GameObject.Find("Canvas").gameObject;
        mycanvas.GetComponent<Canvas>().sortingOrder=0;
        DontDestroyOnLoad(ButtonCanvas_x);
    }


	public void GetAndroidInstance(){
		// The using block disposes only the class handle; the returned instance stays in _plugin.
		using(AndroidJavaClass jc = new AndroidJavaClass("com.dalbetra.game.MainActivity")){
			_plugin =jc.CallStatic<AndroidJavaObject>("getInstance");
        }
	}

	public void Exit (bool isChannelPid) {
		//监听是否是渠道包
		if (PlayerPrefs.GetString("IsSDKChannel") != "1") {
			isChannelPid = false;
		} else {
			isChannelPid = true;
		}
		_plugin.Call("ExitGame");
    }

	void Start () {
	}

	void Update () {

	}

	/// <summary>
	/// 以下为文件读写的方法
	/// </summary>
	public static void CopyFileFromStreamingAsset(string file_name)
	{
		string src_path;
		// On Android, streaming assets sit inside the APK and are read through a jar:file URL;
		// elsewhere the folder path is used.
		if(Application.platform == RuntimePlatform.Android)
            src_path = "jar:file://" + Application.dataPath + "!/assets/" + file_name;
		else
			src_path = Application.streamingAssetsPath + "/" + file_name;

		string dst_path = Application.persistentDataPath + "/" + file_name;
	
		WWW www = new WWW(src_path);
		// Spins until the request completes.
		while (!www.isDone) {}
		// On a load error nothing is written, so the destination file stays missing.
		if (www.error == null)  File.WriteAllBytes(dst_path, www.bytes);
	}

	public static void CreateFileInPersistentData(string file_name)
	{
		string path = Application.persistentDataPath + "/" + file_name;
		Debug.Log (path);
		// An existing file is kept as it is; only a missing one is created empty.
		if (File.Exists(path))return;
		FileStream fs = File.Create(path);
		fs.Close();
	}

	public static string ReadFileOrCopy (string file_name)
	{
		string path = Application.persistentDataPath + "/" + file_name;
		// If the copy fails the file is still absent and ReadAllText throws.
		if (!File.Exists(path))CopyFileFromStreamingAsset (file_name);
		return File.ReadAllText(path);
	}

	public static string[] ReadFileLinesOrCopy (string file_name)
	{
		string path = Application.persistentDataPath + "/" + file_name;
		if (!File.Exists(path))CopyFileFromStreamingAsset (file_name);
		return File.ReadAllLines(path);
	}

	public static string ReadFileFromStreamingAsset(string file_name)
	{
		string path;
		if(Application.platform == RuntimePlatform.Android)
			path = "jar:file://" + Application.dataPath + "!/assets/" + file_name;
		else
			path = Application.streamingAssetsPath + "/" + file_name;

		// Unlike ReadFileOrCopy, nothing is written here, and a load error yields null.
		WWW www = new WWW(path);
		while (!www.isDone) {}
		if (www.error == null)
			return www.text;
		else
			return null;
	}

	public void  ShowOpenScreenAd () {
		// Each ad method forwards to the Java method of the same name.
		_plugin.Call("ShowOpenScreenAd");
        
    }
	public void  ShowInterstitialAd () {
		_plugin.Call("ShowInterstitialAd");
        
    }
	public void  ShowVideolAd () {
        isshowcido = false;
        _plugin.Call("ShowVideolAd");
        
    }
	public void  ShowVideolSuccess (string success) {
        isshowcido = true;
        Debug.Log("ShowVideolSuccess");
        // videoType holds one value, so at most one menu is notified; clearing it afterwards stops
        // a later callback from reaching a menu unless videoType is set again.
        if(videoType=="video_reward"){
			MenuReward.instance.OnWatched (success);	
		}
        if(videoType=="video_season"){
			MenuGameModeSeason.instance.OnRewardedInterstitialComplete();
		}
		videoType = null;
       
    }
	public void  ShowVideolFail (string fail) {
        isshowcido = true;
        Debug.Log("ShowVideolFail");
        // Same routing as ShowVideolSuccess, passing the fail string to each menu's no-video
        // handler.
        if(videoType=="video_reward"){
			MenuReward.instance.NoVideoReward_show (fail);	
		}
        if(videoType=="video_season"){
			MenuGameModeSeason.instance.NoVideoSeason_show(fail);	
		} 
		videoType = null;
    }
    public void  GetChannel (string s) {
        channel = s;
        // adLock and interProbability keep their old values until the download ends.
        StartCoroutine(LoadChannelSetting (channel));
	}
	public void ToTDmessage(string str){
		// DalbetraPushItem sends game clicks through here.
		_plugin.Call("OnClickEven",str);
    }
    //拿到当前页，改变按钮UI小圆点的颜色
    public void changeclo(int i)
    {
        Debug.Log("i=" + i+"change="+change);
        // Gives the dot for page i full alpha and the rest 0.5. Dots are found by name, with later
        // ones suffixed 1 and 2 as Dalbetra_push names them; for example, change 3 and i 2 make
        // ButtonDots(Clone)1 opaque. With change 2, any i but 1 selects the second dot; with
        // change 1, only i 1 does anything.
        if(change==1)
        {
            GameObject myButton = GameObject.Find("ButtonDots(Clone)").gameObject;
            if (i==1)
            {
                myButton.GetComponent<Image>().color = new Color(1, 1, 1, 1);
            }
        }
        if(change==2)
        {
            GameObject myButton = GameObject.Find("ButtonDots(Clone)").gameObject;
            GameObject myButton2 = GameObject.Find("ButtonDots(Clone)1").gameObject;
            if (i == 1)
            {
                myButton.GetComponent<Image>().color = new Color(1, 1, 1, 1);
                myButton2.GetComponent<Image>().color = new Color(1, 1, 1, 0.5f);
            }
            else
            {
                myButton.GetComponent<Image>().color = new Color(1, 1, 1, 0.5f);
                myButton2.GetComponent<Image>().color = new Color(1, 1, 1, 1);
            }
        }
        if (change == 3)
        {
            GameObject myButton = GameObject.Find("ButtonDots(Clone)").gameObject;
            GameObject myButton2 = GameObject.Find("ButtonDots(Clone)1").gameObject;
            GameObject myButton3 = GameObject.Find("ButtonDots(Clone)2").gameObject;
            if (i == 1)
            {
                myButton.GetComponent<Image>().color = new Color(1, 1, 1, 1);
                myButton2.GetComponent<Image>().color = new Color(1, 1, 1, 0.5f);
                myButton3.GetComponent<Image>().color = new Color(1, 1, 1, 0.5f);
            }
            if (i == 2)
            {
                myButton.GetComponent<Image>().color = new Color(1, 1, 1, 0.5f);
                myButton2.GetComponent<Image>().color = new Color(1, 1, 1, 1);
                myButton3.GetComponent<Image>().color = new Color(1, 1, 1, 0.5f);
            }
            if (i == 3)
            {
                myButton.GetComponent<Image>().color = new Color(1, 1, 1, 0.5f);
                myButton2.GetComponent<Image>().color = new Color(1, 1, 1, 0.5f);
                myButton3.GetComponent<Image>().color = new Color(1, 1, 1, 1);
            }
        }
    }
    public void changecolcc(int str)
    {
        // Must be set before changeclo so the right dot names are looked up.
        change = str;
    }
    public void Showdalbetrapush()
    {
        Debug.Log(this.transform.gameObject.name);
        // Opening shows the panel and raises Canvas to order 10 so it draws above; closing hides
        // it and returns to 0.
        if (ishow)
        {
            ButtonCanvas.SetActive(true);
            GameObject mycanvas = GameObject.Find("Canvas").gameObject;
            mycanvas.GetComponent<Canvas>().sortingOrder = 10;
            ishow = false;
        }
        else
        {
            ButtonCanvas.SetActive(false);
            GameObject mycanvas = GameObject.Find("Canvas").gameObject;
            mycanvas.GetComponent<Canvas>().sortingOrder = 0;
            ishow = true;
        }
    }
	private IEnumerator LoadChannelSetting (string channel) {
		WWW w = new WWW (url);
		yield return w;
		// Reads Android, then the channel, then ADLock and InterProbability; any download error
		// falls back to "0" for both.
		if (w.isDone && w.error == null) {
			var a = JSON.Parse (w.text);
			adLock = a ["Android"] [channel] ["ADLock"].Value;
			interProbability = a ["Android"] [channel] ["InterProbability"].Value;
			Debug.Log ("adLock = " + adLock);
			Debug.Log ("interProbability = " + interProbability);
		} else {
			adLock = "0";
			interProbability = "0";
        }
	}
    /// <summary>
    /// Downloads the promoted game list and lays it out nine per page: items 1–9 under Itemone,
    /// 10–18 under Itemtwo and 19–27 under Itemthree. For example, 12 entries destroy Itemthree,
    /// set DalbetraP to 2 and put items 10–12 on Itemtwo.
    /// </summary>
    private IEnumerator Dalbetra_push()
    {
        Debug.Log("start_dalbetra-push");
        string urlx = "http://recommend.example/dashboard/index.php/Admin/ClientAppNotice/gamerecommend?channel=TapTap&sku=2203";
        WWWForm from = new WWWForm();
        from.AddField("channel", "dalbetra");
        from.AddField("sku", "5502");
         WWW getData = new WWW(urlx);
         yield return getData;
        // Count of items built; it stays 0 after a download error, which leaves one dot.
        int jsonDatalong = 0;
        if (getData.error == null)
        {
            // All three page objects must exist by these names before any is destroyed.
            GameObject Itemone = GameObject.Find("Itemone").gameObject;
            GameObject Itemtwo = GameObject.Find("Itemtwo").gameObject;
            GameObject Itemthree = GameObject.Find("Itemthree").gameObject;
            List<JsonObject> jeonList = new List<JsonObject>();
            JsonData jsonData = JsonMapper.ToObject(getData.text);
            if (jsonData.Count <= 9)
            {
                DestroyObject(Itemtwo);
                DestroyObject(Itemthree);
                DalbetraP = 1;
            }
            else if (jsonData.Count > 9 && jsonData.Count <= 18)
            {
                DestroyObject(Itemthree);
                DalbetraP = 2;
            }else{
                DalbetraP = 3;
            }
            // Entry fields are read by position: sku, icon path, channel, link, name.
            foreach (JsonData item in jsonData)
            {
                JsonObject JO = new JsonObject();
                JO.sku = item[0].ToString();
                JO.game_icon = item[1].ToString();
                JO.channel = item[2].ToString();
                JO.links = item[3].ToString();
                JO.game_name = item[4].ToString();
                jsonDatalong++;

                jeonList.Add(JO);

                GameObject Canvas = GameObject.Find("Canvas");
                GameObject Image = GameObject.Find("Image");
                GameObject _itm = Instantiate(Resources.Load("Item") as GameObject);
                GameObject Content = GameObject.Find("Content").gameObject;
                // Suffixes the clone name with its 1-based position, e.g. Item(Clone)5 for the
                // fifth.
                _itm.name = _itm.name + jsonDatalong;
                if (jsonDatalong <= 9)
                {
                    _itm.transform.parent = Itemone.transform;
                }
                if (jsonDatalong > 9 && jsonDatalong <= 18)
                {
                    _itm.transform.parent = Itemtwo.transform;
                }
                // Past 27 entries DalbetraP is 3 and the later items get no page parent.
                if (jsonDatalong > 18 && jsonDatalong <= 27)
                {
                    _itm.transform.parent = Itemthree.transform;
                }
                Content.GetComponent<GridLayoutGroup>().constraintCount = DalbetraP;
                GameObject _icon = _itm.transform.Find("icon").gameObject;
                GameObject name = _itm.transform.Find("name").gameObject;
                GameObject links = _itm.transform.Find("links").gameObject;
                GameObject game_name = _itm.transform.Find("game_name").gameObject;
                name.GetComponent<Text>().text = JO.sku;
                links.GetComponent<Text>().text = JO.links;
                game_name.GetComponent<Text>().text = JO.game_name;

                DontDestroyOnLoad(Canvas);
                DontDestroyOnLoad(_itm);
                // Icon paths come without a scheme; each icon download is awaited before the next
                // item is built.
                string url = "http://" + JO.game_icon;
                WWW www = new WWW(url);
                yield return www;
                // A failed icon only logs and leaves the prefab's sprite.
                if (www != null && string.IsNullOrEmpty(www.error))
                {
                    var m_Texture = www.texture;
                    var spr = Sprite.Create(m_Texture, new Rect(0, 0, m_Texture.width, m_Texture.height), new Vector2(0.5f, 0.5f));
                    _icon.transform.GetComponent<UnityEngine.UI.Image>().sprite = spr;
                }
                else
                {
                    Debug.Log("www is error");
                }

            }
        }
        else
        {
            Debug.Log("error");
        }
        // The first dot is always made, opaque, even after a failed download; extra dots get
        // suffixes 1, 2 and 3, so 20 items give ButtonDots(Clone), ButtonDots(Clone)1 and
        // ButtonDots(Clone)2.
        GameObject ButtonDots = Instantiate(Resources.Load("ButtonDots") as GameObject);
        GameObject ContentButton = GameObject.Find("ContentButton").gameObject;
        ButtonDots.transform.parent = ContentButton.transform;
        ButtonDots.GetComponent<Image>().color = new Color(1, 1, 1, 1);
        DontDestroyOnLoad(ButtonDots);
        if (jsonDatalong > 9 && jsonDatalong <= 18)
        {
            GameObject ButtonDotsd = Instantiate(Resources.Load("ButtonDots") as GameObject);
            ButtonDotsd.transform.parent = ContentButton.transform;
            ButtonDotsd.name = ButtonDotsd.name + 1;
            DontDestroyOnLoad(ButtonDotsd);
        }
        if (jsonDatalong > 18 && jsonDatalong <= 27)
        {
            GameObject ButtonDotsd = Instantiate(Resources.Load("ButtonDots") as GameObject);
            ButtonDotsd.transform.parent = ContentButton.transform;
            ButtonDotsd.name = ButtonDotsd.name + 1;
            DontDestroyOnLoad(ButtonDotsd);

            GameObject ButtonDots_ = Instantiate(Resources.Load("ButtonDots") as GameObject);
            ButtonDots_.transform.parent = ContentButton.transform;
            ButtonDots_.name = ButtonDots_.name + 2;
            DontDestroyOnLoad(ButtonDots_);

        }
        // 28 to 36 items give four dots, while changeclo handles three at most.
        if (jsonDatalong > 27 && jsonDatalong <= 36)
        {
            GameObject ButtonDotsd = Instantiate(Resources.Load("ButtonDots") as GameObject);
            ButtonDotsd.transform.parent = ContentButton.transform;
            ButtonDotsd.name = ButtonDotsd.name + 1;
            DontDestroyOnLoad(ButtonDotsd);

            GameObject ButtonDotsdc = Instantiate(Resources.Load("ButtonDots") as GameObject);
            ButtonDotsdc.transform.parent = ContentButton.transform;
            ButtonDotsdc.name = ButtonDotsdc.name + 2;
            DontDestroyOnLoad(ButtonDotsdc);

            GameObject ButtonDotsdn = Instantiate(Resources.Load("ButtonDots") as GameObject);
            ButtonDotsdn.transform.parent = ContentButton.transform;
            ButtonDotsdn.name = ButtonDotsdn.name + 3;
            DontDestroyOnLoad(ButtonDotsdn);
        }
        Debug.Log(jsonDatalong);
        // The panel starts hidden, and since ishow starts true the first Showdalbetrapush call
        // opens it.
        ButtonCanvas.SetActive(false);
    }
}
