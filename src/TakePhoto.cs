/*
 * Pressing F1, or calling ScreenPicture, renders arcamera into a screen-sized RenderTexture and
 * reads it into an RGB Texture2D. The result is written as Screenshot.png in the persistent data
 * path, replacing the previous file. The camera's target and the active RenderTexture are set only
 * for the read and cleared afterwards, so the camera draws to the screen again.
 */
using UnityEngine;
using System.IO;


public class TakePhoto : MonoBehaviour {
    public Camera arcamera;

    void Update () {
        if (Input.GetKeyDown(KeyCode.F1))
        {
            ScreenPicture();
        }
    }

    public void ScreenPicture()
    {
        CaptureCamera(arcamera, new Rect(0, 0, Screen.width, Screen.height));
    }


    /// <summary>
    /// 对相机截图。 
    /// </summary>
    /// <returns>The screenshot.</returns>
    /// <param name="camera">Camera.要被截屏的相机</param>
    /// <param name="rect">Rect.截屏的区域</param>
    Texture2D CaptureCamera(Camera camera, Rect rect)
    {
        var filename =  Application.persistentDataPath + "/Screenshot.png";
        // 创建一个RenderTexture对象  
        RenderTexture rt = new RenderTexture((int)rect.width, (int)rect.height, 3);
        // 临时设置相关相机的targetTexture为rt, 并手动渲染相关相机  
        camera.targetTexture = rt;
        camera.Render();

        // 激活这个rt, 并从中中读取像素。  
        RenderTexture.active = rt;
        Texture2D screenShot = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, false);
        // ps: 这个Api很重要呀  
        screenShot.ReadPixels(rect,0,0);  
        screenShot.Apply();

        // 重置相关参数，以使用camera继续在屏幕上显示  
        camera.targetTexture = null;
        RenderTexture.active = null;
        GameObject.Destroy(rt);
        // 最后将这些纹理数据，成一个png图片文件  
        byte[] bytes = screenShot.EncodeToPNG();
        Debug.Log(Application.persistentDataPath +  "/Screenshot.png");
        File.WriteAllBytes(filename, bytes);

        return screenShot;
    }


}
