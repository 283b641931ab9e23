/*
 * Loads an image from a file or web URL into the RawImage at Start, if both are set, logging a
 * warning and leaving the texture unchanged on failure.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class UILoadImage : MonoBehaviour
{
    public RawImage targetRawImage;
    public string filePath;
    // Use this for initialization
    void Start()
    {
        if (targetRawImage != null && !string.IsNullOrEmpty(filePath))
        {
            StartCoroutine("LoadImage");
        }
    }

    IEnumerator LoadImage()
    {
        var isFullPath = filePath.Contains("file://") || filePath.Contains("http://") || filePath.Contains("https://");
        if (!isFullPath)
        {
            filePath = string.Format("file://{0}/../{1}", Application.dataPath, filePath);
        }
        Debug.Log(string.Format("UILoadImage LoadImage:{0}", filePath));
        using (WWW www = new WWW(filePath))
        {
            yield return www;
            if (www.error == null)
            {
                targetRawImage.texture = www.texture;
            }
            else
            {
                Debug.LogWarning(string.Format("UILoadImage LoadImage error:{0}", www.error));
            }
        }
    }
}
