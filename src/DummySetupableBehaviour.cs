/*
 * Implements each GameplaySetupableBehaviour override by only logging a message, without changing
 * any state.
 */
using UnityEngine;

public class DummySetupableBehaviour : GameplaySetupableBehaviour {

	public override void SetupForLevelIndex( int levelIndex ) {
		Debug.Log( "Dummy SetupForLevelIndex" );
	}

	public override void Clear() {
		Debug.Log( "Dummy Clear" );
	}

	public override void SetSkipEmptyData( bool value ) {
		Debug.Log( "Dummy Empty" );
	}

}
