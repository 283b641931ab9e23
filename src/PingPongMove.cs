using UnityEngine;
using DG.Tweening;

/// <summary>
/// Moves back and forth between the two local positions forever, first toward TargetPosition1. Each
/// leg's completion starts the other leg, each after MoveDelay.
/// </summary>
public class PingPongMove : MonoBehaviour
{
    public Vector3 TargetPosition1 = Vector3.zero;
    public Vector3 TargetPosition2 = Vector3.zero;
    public float MoveDuration = 5f;
    public Ease MoveEase = Ease.Linear;
    public float MoveDelay = 0;

    // Use this for initialization
    void Start() {
      Move1();
    }

    void Move1()
    {
        var tweener = transform.DOLocalMove(TargetPosition1, MoveDuration);
        tweener.SetEase(MoveEase);
        tweener.SetDelay(MoveDelay);
        tweener.OnComplete(OnMoveComplete1);
    }
    void OnMoveComplete1()
    {
      Move2();
    }
    void Move2()
    {
        var tweener = transform.DOLocalMove(TargetPosition2, MoveDuration);
        tweener.SetEase(MoveEase);
        tweener.SetDelay(MoveDelay);
        tweener.OnComplete(OnMoveComplete2);
    }
    void OnMoveComplete2()
    {
      Move1();
    }
}
