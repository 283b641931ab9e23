/*
 * Wraps a date-choosing panel. CreateData stores a callback. YesBtn reports true with the date the
 * calendar builds from the selected day button, and NoBtn reports false with null.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DataManager : MonoBehaviour
{
    public GameObject dataChoose;

    Action<bool, string> btnAction;

    Calendar calendar;
    private void Start()
    {

    }

    public void YesBtn()
    {
        // Reads the button the EventSystem holds as selected, so a DayButton must be selected when
        // Yes is pressed.
        int number = EventSystem.current.currentSelectedGameObject.GetComponent<DayButton>().CurrentNumber();

        calendar = FindObjectOfType<Calendar>();

        string data=calendar.ReturnDate(number);

        // CreateData must have run first, since btnAction is invoked with no null check.
        btnAction.Invoke(true, data);
    }

    public void NoBtn()
    {
        btnAction.Invoke(false, null);
    }

    public DataManager CreateData(Action<bool, string> action)
    {
        btnAction = action;
        return this;
    }

    public void CloseOrOpen(bool b,string data)
    {
        // Only b is used; the date argument is ignored.
        dataChoose.SetActive(b);
    }
    public void Show()
    {
        dataChoose.SetActive(true);
    }
}
