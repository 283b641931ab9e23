/*
 * Lets a key press a Button: on the frame the key is released, the button's click listeners run;
 * KeyCode.None turns this off.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class UIButtonHelper : MonoBehaviour
{
    public KeyCode Key;
    private Button button;
    
    void Start()
    {
        button = GetComponent<Button>();
    }

    void Update()
    {
        if (Key == KeyCode.None)
            return;
        if (Input.GetKeyUp(Key))
        {
            button.onClick.Invoke();
        }
    }
}
