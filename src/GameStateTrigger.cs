/*
 * Runs a set of GameStateAction components when the state whose full name equals
 * TrackerGameStateName is entered, and calls their Leave when it is left. It subscribes to
 * GameStateHelper's static notifications in Start; an empty Actions array is filled from this
 * object's own components.
 */
using UnityEngine;

public class GameStateTrigger : MonoBehaviour {

    public string TrackerGameStateName;
    public GameStateAction[] Actions;

    // Use this for initialization
    void Start () {
        if (Actions.Length == 0) {
            Actions = GetComponents<GameStateAction>();
        }

        GameStateHelper.OnEnterStateNotify += OnEnterStateNotify;
        GameStateHelper.OnLeaveStateNotify += OnLeaveStateNotify;
    }

    void OnEnterStateNotify(GameState state){
        if(TrackerGameStateName != state.GetFullStateName()) return;
        foreach (var item in Actions) {
             item.Enter();
        }

    }

    void OnLeaveStateNotify(GameState state){
        if(TrackerGameStateName != state.GetFullStateName()) return;
        foreach (var item in Actions) {
			item.Leave();
		}
    }
}
