/*
 * Enters the inherited game state when a target object is clicked or, optionally, a key is
 * released. Awake prepares a PointerClick entry on the target's EventTrigger; OnEnter adds it and
 * OnLeave removes it, so clicks count only while this action's state is active. The key is polled
 * by a coroutine started in OnEnter and stopped in OnLeave.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;

public class UIChangeStateOnTrigger : EnterGameStateAction
{
    public GameObject targetEventTriggerGO;
    public KeyCode Key;

    EventTrigger trigger;
    EventTrigger.Entry entry;

    void Awake()
    {
        trigger = targetEventTriggerGO.GetComponent<EventTrigger>();
        if (trigger == null)
            trigger = targetEventTriggerGO.AddComponent<EventTrigger>();
        // Replaces any entries already on that trigger with an empty list.
        trigger.triggers = new List<EventTrigger.Entry>();
        entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerClick;
        entry.callback = new EventTrigger.TriggerEvent();
        entry.callback.AddListener(OnClick);
    }

    public virtual void OnClick(BaseEventData eventData)
    {
        Debug.Log(string.Format("UIChangeStateOnTrigger: {0}", name));
        EnterGameState();
    }

    protected override void OnEnter()
    {
        if (entry != null)
            trigger.triggers.Add(entry);
        // The key coroutine starts only when a key is set and the target is itself active.
        if (Key != KeyCode.None && targetEventTriggerGO.activeSelf) {
            StartCoroutine("CheckKey");
        }
    }

    protected override void OnLeave()
    {
        if (trigger != null)
                trigger.triggers.Remove(entry);
        StopCoroutine("CheckKey");
    }
    /// <summary>
    /// Ignores the first second, then fires once on key release and ends. It checks once per
    /// frame, as the release lasts one frame.
    /// </summary>
    IEnumerator CheckKey()
    {
        yield return new WaitForSeconds(1);
        while (true)
        {
            if (Input.GetKeyUp(Key))
            {
                Debug.Log("UIChangeStateOnTrigger  CheckKey:" + name);
                EnterGameState();
                yield break;
            }
            yield return null;
        }
    }
}
