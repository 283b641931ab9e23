/*
 * Pooled object that, each time a SpawnPool spawns it, waits MoveDelay, tweens one local axis to
 * EndValue over MoveDuration and then despawns itself back into that pool. Despawning early kills
 * the tween and stops the delay coroutine, and clearing the stored pool keeps a late completion
 * from despawning again.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using PathologicalGames;
public class MovePositionUseSpawn : MonoBehaviour
{
    public enum MoveDirection { X, Y, Z }
    public MoveDirection Direction = MoveDirection.Y;
    public float EndValue = 20;
    public float MoveDuration = 1;
    public Ease MoveEase = Ease.Linear;
    public float MoveDelay = 0;

    SpawnPool spawnPool = null;

    void OnSpawned(SpawnPool pool)
    {
        Debug.Log(string.Format("BirdController OnSpawned:{0}", name));
        this.spawnPool = pool;
        // Started by name so OnDespawned can stop it by the same string.
        StartCoroutine("Move");
    }

    void OnDespawned(SpawnPool pool)
    {
        Debug.Log(string.Format("BirdController OnDespawned:{0}", name));
        this.spawnPool = null;
        if (tweener != null)
        {
            tweener.Kill();
        }
        StopCoroutine("Move");
    }

    IEnumerator Move()
    {
        if (MoveDelay > 0)
            yield return new WaitForSeconds(MoveDelay);
        // The tween runs from the object's local position at this moment to EndValue.
        tweener = DoMove();
        tweener.SetEase(MoveEase);
        tweener.OnComplete(OnMoveComplete);
    }

    Tween tweener;

    protected virtual Tween DoMove()
    {
        if (Direction == MoveDirection.X)
            return transform.DOLocalMoveX(EndValue,MoveDuration);
        else if(Direction == MoveDirection.Y)
            return transform.DOLocalMoveY(EndValue, MoveDuration);
        else
            return transform.DOLocalMoveZ(EndValue, MoveDuration);
    }

    protected virtual void OnMoveComplete()
    {
        if (spawnPool != null)
        { 
            spawnPool.Despawn(transform);
        }
    }
}
