/*
 * One row in a toggle group: Create sets its text, group, id, callback and initial state;
 * IsOnClick reports the id.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class RecordUI : MonoBehaviour {
    
    public Toggle toggle;
    public Text data;

    ToggleGroup toggleGroup;
    int _id;
    Action<int> action;

    public void Create(ToggleGroup toggleGroup, int _id, string data, Action<int> action, bool isOn)
    {
        this.toggleGroup = toggleGroup;
        this.data.text = data;
        this._id = _id;
        this.action = action;
        toggle.group = this.toggleGroup;
        toggle.isOn = isOn;
    }

    public void IsOnClick()
    {
        // A toggle turned off by the group is skipped, so only the newly selected row calls back.
        if (toggle.isOn)
        {
            Debug.Log("选中：" + data.text);
            if (action != null)
                action(_id);
        }
    }
}
