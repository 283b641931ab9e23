/*
 * Steps through the children of a unique game state in their sorted order, one at a time, keeping
 * the position in currentStateIndex. -1 means not started and sortedStates.Count means past the
 * end. The move methods adjust the index and then enter the child at that position through
 * EnterChildState, where GameStateUnique decides whether to leave the previous child.
 */
using System;
using System.Linq;
using UnityEngine;


public class GameStateSerialUnique : GameStateUnique
{
    public bool Loop = false;
    private int currentStateIndex = -1;

    public void ResetGameState()
    {
        currentStateIndex = -1;
        if (LastEnterState != null)
            LastEnterState.Leave();
        LastEnterState = null;
    }
    public void NextGameState()
    {
        Next();
        EnterGameState(currentStateIndex);
    }
    public void PrevGameState()
    {
        currentStateIndex--;
        if (Loop && currentStateIndex < 0) {
            // With Loop on, stepping back from the first child wraps to the last; without it the
            // index drops to -1 and nothing is entered.
            currentStateIndex = sortedStates.Count - 1;
        }
        EnterGameState(currentStateIndex);
    }
    public void CurrentGameState(){
        if(currentStateIndex == -1 || currentStateIndex >= sortedStates.Count){
            currentStateIndex = 0;
        }
        EnterGameState(currentStateIndex);
    }
    public void InitGameState(){
        currentStateIndex = 0;
        EnterGameState(currentStateIndex);
    }
    protected void EnterGameState(int index){
        if (index < 0 || index >= sortedStates.Count) return;
        string stateName = sortedStates.ElementAt(index).Key;
        EnterChildState(stateName);
    }
    public void RePlay(){
        if (currentStateIndex < 0 || currentStateIndex >= sortedStates.Count) return;
        // Enters the current child directly instead of through EnterChildState, then records it as
        // LastEnterState.
        GameState gameState = sortedStates.ElementAt (currentStateIndex).Value;
        gameState.Enter ();
        LastEnterState = gameState;
    }
    public bool CanNext() { return currentStateIndex < sortedStates.Count ? true : false; }
    public bool CanPrevious () { return currentStateIndex > 0 ? true : false; }
    public bool CanRePlay () { return currentStateIndex >= 0 && currentStateIndex < sortedStates.Count ? true : false; }
    /// <summary>
    /// Example with 3 children: from index 2 the increment gives 3, which fails CanNext. With Loop
    /// it wraps to 0; otherwise it stays at 3 and EnterGameState then does nothing.
    /// </summary>
    public void Next(){
        currentStateIndex++;
        if (Loop)
        {
            if (!CanNext()) {
                currentStateIndex = 0;
            }
        }
        else {
            if (!CanNext()) {
                currentStateIndex = sortedStates.Count;
                return;
            }
        }
    }
    public int CurrentStateIndex() { return currentStateIndex; }
    public GameState CurrentState()
    {
        // No bounds check here: callers must keep the index within 0 to Count - 1.
        GameState gameState = sortedStates.ElementAt(currentStateIndex).Value;
        return gameState;
    }

}
