/*
 * Each time the object is enabled, writes today's date via DateTimeHelper into the Text, falling
 * back to a Text on the same object.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDateTimeToText : MonoBehaviour {
    public Text TargetText;
	// Use this for initialization
	void Start () {
        
	}
	
	void OnEnable()
    {
        if (TargetText == null)
        {
            TargetText = GetComponent<Text>();
        }
        if (TargetText != null)
        {
            TargetText.text = DateTimeHelper.ToShortDateString(System.DateTime.Now);
        }
    }
}
