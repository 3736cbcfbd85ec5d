 /*
  * Shows a live webcam feed in a RawImage and copies frames from it. Play starts the feed only
  * when the device reports a webcam. Update keeps the image upright, Stop ends the feed, and
  * TakePhoto copies the current frame. A null texture means there is no feed, and each method
  * checks for that first.
  */
 using UnityEngine;
using UnityEngine.UI;

public class PhotoRecorder : MonoBehaviour {



    public WebCamTexture webCameTexture;
    public RawImage cameraRawImage;
    public int size;
    public Camera renderCamera;

    protected void Awake()
    {
    }


    public void Play()
    {

        if (GameEngineSingleton<GameEngineDevice>.Instance.HasWebCam())
        {
            // The size is only a request, and the device may deliver another resolution.
            webCameTexture = new WebCamTexture(size, size);
            cameraRawImage.texture = webCameTexture;
            webCameTexture.requestedWidth = size;
            webCameTexture.requestedHeight = size;

            webCameTexture.Play();

        }
        else
        {
            // With no webcam, the null texture makes Update, Stop and TakePhoto do nothing.
            webCameTexture = null;
        }

    }


    // Update is called once per frame
    public void Update () {
        if(webCameTexture == null)
        {
            return;
        }
        // Orientation is only corrected while frames are arriving.
        if(webCameTexture.isPlaying == false)
        {
            return;
        }


        // A Y scale of -1 flips a vertically mirrored feed back upright.
        float vScaleY = webCameTexture.videoVerticallyMirrored ? -1.0f : 1.0f;
        this.cameraRawImage.transform.localScale = new Vector3(1, vScaleY, 1);
        // The image is turned back by the reported angle, so a reading of 90 becomes a Z rotation
        // of -90.
        int eY = -webCameTexture.videoRotationAngle;
        this.cameraRawImage.transform.localEulerAngles = new Vector3(0, 0, eY);


   }

    public void Stop()
    {
        if (webCameTexture == null)
        {
            return;
        }

        webCameTexture.Stop();
        // Clearing the reference makes a second Stop call return early.
        webCameTexture = null;
    }

    /// <summary>
    /// Copies the current frame at the texture's actual size, which may differ from the requested
    /// size. Without a feed there is no photo (null).
    /// </summary>
    public Texture2D TakePhoto()
    {
        if (webCameTexture == null)
        {
            return null;
        }
        Texture2D photo = new Texture2D(webCameTexture.width, webCameTexture.height);
        photo.SetPixels32(webCameTexture.GetPixels32());
        photo.Apply();
        return photo;


    }
}
