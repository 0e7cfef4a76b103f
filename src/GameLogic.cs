/*
 * Publishes this state machine as a static Instance and initializes it in Awake.
 */
using UnityEngine;

public class GameLogic : StateMachine
{
	public static GameLogic Instance;

	public void Awake()
    {
		Instance = this;
		Initialize();
	}	
}
