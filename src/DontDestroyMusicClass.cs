using UnityEngine;

public class DontDestroyMusicClass : MonoBehaviour
{
    public static DontDestroyMusicClass Instance = new DontDestroyMusicClass();
    public GameObject MusicBk;

    /// <summary>
    /// Static, so MusicBk is instantiated only once per run even though each scene's copy calls
    /// BackMain from Awake.
    /// </summary>
    public static bool isHave = false;
    public GameObject clone;
    void Awake()
    {
        Instance = this;
        BackMain();
    }
    // Use this for initialization
    void Start()
    {

    }
    public void BackMain()
    {
        if (!isHave)
        {
            clone = GameObject.Instantiate(MusicBk, transform.position, transform.rotation);
            isHave = true;
            DontDestroyOnLoad(clone);
        }
    }
}
