using UnityEngine;

public class CloseAdFailTitle : MonoBehaviour {
    

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// Destroys the whole object, so showing it again needs a new instance.
    /// </summary>
    public void Close()
    {
        Destroy(gameObject);
    }
}
