/*
 * On entering its game state, writes value into the Text if one is assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SetTextValueAction : GameStateAction
{
    public Text text;
    public string value;

    override protected void OnEnter()
    {
        if (text == null)
            return;
        text.text = value;
    }
}
