/*
 * Switches to the named game state when the Button on the same object is clicked; without a Button
 * nothing is wired.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIChangeState : MonoBehaviour
{
    public string GameStateName;
    protected Button button;

    void Start()
    {
        button = GetComponent<Button>();
        if (button != null)
        {
            button.onClick.AddListener(OnMouseDown);
        }
    }
    void OnMouseDown()
    {
        GameStateHelper.ChangeGameState(GameStateName);
    }
}
