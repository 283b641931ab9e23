/*
 * Static helpers that read a whole file into a byte array and turn it into either an asset bundle
 * load request or a texture.
 */
using UnityEngine;
using System.IO;

public class AssetHelper : UnitySingleton<AssetHelper>
{
    //协成
    public static AssetBundleCreateRequest CreateAssetFromMemory(string filePath)
    {
        FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
        byte[] bytes = new byte[fs.Length];
        fs.Read(bytes, 0, (int)fs.Length);
        fs.Close();
        // Callers yield on the returned request before reading its assetBundle.
        return AssetBundle.LoadFromMemoryAsync(bytes);
    }

    public static Texture2D LoadTextureFromFile(string filePath)
    {
        FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
        fs.Seek(0, System.IO.SeekOrigin.Begin);
        byte[] bytes = new byte[fs.Length];
        fs.Read(bytes, 0, (int)fs.Length);
        fs.Close();
        fs.Dispose();
        fs = null;
        // The 1x1 size is temporary; LoadImage replaces it with the decoded image's size.
        Texture2D texture = new Texture2D(1, 1);
        texture.LoadImage(bytes);
        return texture;
    }

}
