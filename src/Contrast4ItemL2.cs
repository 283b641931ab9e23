/*
 * Builds one row of orientation toggles from a texture and an index-to-orientation map, then
 * reports how many of them are selected. Init must run before Create. Create spawns one
 * ContrastChildInfo2 per entry and wires each child's toggle back to CheckSelect. CheckSelect sums
 * the children's select flags and passes the results to the two stored callbacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Contrast4ItemL2 : MonoBehaviour
{
    GameObject item;
    public Transform content;

    float minNumber, fiveNumber;
    Texture texture;
    /// <summary>
    /// Keys should run from 0 to Count-1, because Create reads the entries by loop index.
    /// </summary>
    Dictionary<int, OrientationType> tempDict = new Dictionary<int, OrientationType>();
    public List<GameObject> itemOnjList = new List<GameObject>();

    Action<int> active;

    Action<int> CountAction;


    public Toggle toggle_all;


    void Start()
    {
    }

    void Update()
    {
        
    }

    public Contrast4ItemL2 Init(float min, float five, Texture texture, Dictionary<int, OrientationType> tempDict, GameObject prefab, Action<int> btnAction = null, Action<int> CountAction = null)
    {
        minNumber = min;
        fiveNumber = five;
        this.texture = texture;
        this.tempDict = tempDict;
        item = prefab;
        // A null argument keeps any earlier callback rather than clearing it.
        if (btnAction != null)
        {
            active = btnAction;
        }
        if (CountAction != null)
        {
            this.CountAction = CountAction;
        }
        // The toggle is reset before the listener is attached, so this reset does not run
        // ToggleAll.
        toggle_all.isOn = false;
        toggle_all.onValueChanged.AddListener(ToggleAll);
   
        return this;
    }

    public void Create()
    {
        // Earlier children are destroyed first, so repeated Create calls do not stack rows.
        RemoveObj();
        for (int i = 0; i < tempDict.Count; i++)
        {
            GameObject childObj = Instantiate(item, content);

            childObj.GetComponent<ContrastChildInfo2>().SetImage(texture, tempDict[i], CheckSelect);

            itemOnjList.Add(childObj);
        }
    }

    public void RemoveObj()
    {
        for (int i = 0; i < itemOnjList.Count; i++)
        {
            Destroy(itemOnjList[i]);
        }
        itemOnjList.Clear();
    }

    public void ToggleAll(bool ison)
    {
        for (int i = 0; i < itemOnjList.Count; i++)
        {
            // Each toggle whose value changes fires its ShowText, so CheckSelect runs once for
            // each changed child.
            itemOnjList[i].GetComponent<ContrastChildInfo2>().toggle.isOn = ison;
        }
    }

    public void CheckSelect()
    {
        int count = 0;
        for (int i = 0; i < itemOnjList.Count; i++)
        {
            count += itemOnjList[i].GetComponent<ContrastChildInfo2>().select;
        }
        if (CountAction != null)
        {
            // At half or more selected, the count is sent as minus the number left unselected.
            // With 10 entries, 7 selected sends -3 and 3 selected sends 3. Because of integer
            // division, 5 entries use a threshold of 2.
            if (count >= tempDict.Count / 2)
            {
                CountAction.Invoke(count - tempDict.Count);
            }
            else
            {
                CountAction.Invoke(count);
            }
        }
        Debug.Log("itemOnjList:" + itemOnjList.Count + " selectcount:" + count);
        // active receives how many entries are unselected, or 0 when all are selected. It is
        // called with no null check, so Init must have been given btnAction before any toggle
        // changes.
        if (count == tempDict.Count)
        {
            active.Invoke(0);
        }
        else
        {
            active.Invoke(tempDict.Count - count);
        }
    }

}
