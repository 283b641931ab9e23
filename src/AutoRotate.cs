using UnityEngine;

public class AutoRotate : MonoBehaviour
{
    public Vector3 eulerAngles;
	// Use this for initialization
	void Start () {
	}
	
	/// <summary>
	/// Rotates by eulerAngles every physics step, so the rate is per fixed step, not per second.
	/// </summary>
	void FixedUpdate () {
        transform.Rotate(eulerAngles);
	}
}
