using UnityEngine;

using UnityEngine.UI;

public class ItemButton : MonoBehaviour {

    public ItemButton()
    {
    }

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Only logs; the button has no other behaviour yet.
    /// </summary>
    public void push_Url()
    {
        Debug.Log("put url");
    }
}
