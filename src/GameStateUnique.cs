/// <summary>
/// This can only exist one child state  .usually use for game state flow
/// </summary>
using UnityEngine;

public class GameStateUnique : GameState {

    public bool CanReEnter = false;

    /// <summary>
    /// Returning false cancels the entry. The same child name is refused unless CanReEnter;
    /// otherwise the previous child is left before the new one enters.
    /// </summary>
    protected override bool AfterEnterChildState(string stateName){
        if (LastEnterState != null) {
            if(LastEnterState.name == stateName && !CanReEnter){
                return false;
            }
            else{
                LastEnterState.Leave();
            }
        }
        return true;
    }

    protected override void OnLeave()
    {
        base.OnLeave();
        if (LastEnterState != null)
        {
            LastEnterState.Leave();
            LastEnterState = null;
        }
    }
}
