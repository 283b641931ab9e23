/*
 * Wraps PlayerPrefs string and int storage behind a static Instance and holds the key names used
 * by other scripts. Awake replaces the initially constructed Instance with the scene component.
 */
using UnityEngine;

public class PlayerSettingMannager : MonoBehaviour
{

    public static PlayerSettingMannager Instance = new PlayerSettingMannager();

    public string userName = "userName";
    public string passWord = "passWord";
    public string connectToDevice = "connectToDevice";

    void Awake()
    {
        Instance = this;
    }

    public void SetData(string key,string value)
    {
        PlayerPrefs.SetString(key, value);
    }

    public string GetData(string key)
    {
        // PlayerPrefs returns an empty string for a key that was never set.
        return PlayerPrefs.GetString(key);
    }

    public void SetData(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
    }

    public int GetIntData(string key)
    {
        return PlayerPrefs.GetInt(key);
    }
}
