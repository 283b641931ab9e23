/*
 * Once at Start, sets the speed and wrap mode of one named clip on the required Animation; later
 * field changes are not applied.
 */
using UnityEngine;


[RequireComponent(typeof(Animation))]
public class AnimationSpeedController : MonoBehaviour {
    private Animation _CurrentAnimation;
    public string AnimationName = "Take 001";
    public float AnimationSpeed = 1;
    public UnityEngine.WrapMode AnimationWrapMode = UnityEngine.WrapMode.Loop;
	// Use this for initialization
	void Start () {
        _CurrentAnimation = GetComponent<Animation>();
        if (_CurrentAnimation != null)
        {
            // A speed of 2 plays the clip at double rate.
            _CurrentAnimation[AnimationName].speed = AnimationSpeed;
            _CurrentAnimation[AnimationName].wrapMode = AnimationWrapMode;
        }
	}
}
