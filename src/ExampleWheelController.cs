/*
 * Up and down arrows apply torque about the wheel's local x axis, and the x component of its
 * angular velocity is passed to a material property each frame.
 */
using UnityEngine;

public class ExampleWheelController : MonoBehaviour {

	public float acceleration;
	public Renderer motionVectorRenderer;

	Rigidbody m_Rigidbody;

	void Start() {
		m_Rigidbody = GetComponent<Rigidbody>();
		// Raised to 100 rad/s; the same 100 is used below to scale the motion amount.
		m_Rigidbody.maxAngularVelocity = 100f;
	}

	void Update() {
		if ( Input.GetKey( KeyCode.UpArrow ) ) {
			m_Rigidbody.AddRelativeTorque( new Vector3( -1f, 0f, 0f ) * acceleration, ForceMode.Acceleration );
		}
		else if ( Input.GetKey( KeyCode.DownArrow ) ) {
			m_Rigidbody.AddRelativeTorque( new Vector3( 1f, 0f, 0f ) * acceleration, ForceMode.Acceleration );
		}

		var localVelocity = m_Rigidbody.angularVelocity;
		// Example: an x angular velocity of -20 gives 0.2. The clamp to ±0.25 means speeds beyond
		// 25 rad/s all give the same value.
		float motionAmount = ( -localVelocity.x ) / ( 100f );

		if ( motionVectorRenderer ) {
			motionVectorRenderer.material.SetFloat( Uniforms._MotionAmount, Mathf.Clamp( motionAmount, -0.25f, 0.25f ) );
		}
	}

	/// <summary>
	/// The property ID is looked up once and reused, so the shader name is not resolved every
	/// frame.
	/// </summary>
	static class Uniforms {
		internal static readonly int _MotionAmount = Shader.PropertyToID( "_MotionAmount" );
	}

}
