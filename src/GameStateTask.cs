using UnityEngine;

public class GameStateTask : GameState {

    public bool IsFinish { get; protected set;}

    /// <summary>
    /// Order: mark finished, let a task parent finish itself if all its children are done, then
    /// OnFinish advances a serial parent.
    /// </summary>
    public virtual void Finish(){
        IsFinish = true;
        //trigger parent state to check wheth all child state are finish
        if (Parent != null && Parent is GameStateTask) {
            GameStateTask parent = Parent as GameStateTask;
            parent.ChildStateFinish(this);
        }
        OnFinish();
    }
    
    public virtual void OnFinish(){
        //NOTE: we don't finish parent state when childrend are all done
        //we just trigger its child execute. if we want destroy parent the "Parent" state must be unique
        GameStateSerialUnique serialParent = Parent as GameStateSerialUnique;
        if (serialParent != null) {
            serialParent.NextGameState();
        }
    }
  
    /// <summary>
    /// The parent finishes only when every child that is a GameStateTask is finished. Other
    /// children are ignored.
    /// </summary>
    public virtual void ChildStateFinish(GameStateTask state){
        foreach (GameState child in sortedStates.Values)
        {
            GameStateTask task = child as GameStateTask;
            if (task == null) continue;
            if (!task.IsFinish) return;
        }
        Finish();
    }

    /// <summary>
    /// Finishes once every GameStateActionTask action is finished. Other actions are ignored.
    /// </summary>
    public virtual void ChildActionFinish(){
        foreach (var action in actions) {
            GameStateActionTask actionTask = action as GameStateActionTask;
            if (actionTask != null && !actionTask.IsFinish) {
                return;
            }
        }
        Finish();
    }

    public virtual void Reset(){
        IsFinish = false;
    }

    /// <summary>
    /// Reset runs before base.Enter, so re-entering a finished task starts it unfinished.
    /// </summary>
    public override void Enter(){
        Reset();
        base.Enter();
    }

}
