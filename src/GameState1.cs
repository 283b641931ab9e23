using UnityEngine;

public class GameState1 : MonoBehaviour {
    //单例。
    public static GameState1 Instance = new GameState1();

    /// <summary>
    /// Reads LoginFailed until another script assigns a state.
    /// </summary>
    public GameStateType NOWSTATE_GAME = GameStateType.LoginFailed;
	
   

    // Use this for initialization
    void Awake () {
        // Replaces the field initializer's instance with the component in the scene.
        Instance = this;
	}
	
	void Start () {
		
	}

    // Update is called once per frame
    void Update()
    {
        
    }
}
