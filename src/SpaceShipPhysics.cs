/*
 * Wraps a Rigidbody in force and torque controls. Each physics step it strips sideways and
 * vertical velocity and clamps forward speed between -maxSpeed/3 and maxSpeed, caching the result
 * as ForwardVelocity for other components.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class SpaceShipPhysics : MonoBehaviour {

	public float maxAcceleration = 450;
	public float maxTorque = 300;
	public float maxSpeed = 60;
	public AnimationCurve accelerationCurve = AnimationCurve.EaseInOut (0, 1, 1, 0);
	new Rigidbody rigidbody;

	float forwardVelocity;
	public float ForwardVelocity {
		get {
			return forwardVelocity;
		}
		private set {
			forwardVelocity = value;
		}
	}

	// Use this for initialization
	void Start () {
		rigidbody = GetComponent<Rigidbody> ();
	}
	
	void FixedUpdate () {
		var localVelocity = transform.InverseTransformDirection (rigidbody.velocity);
		// Zeroing x and y removes drift, so the ship only ever moves along its nose.
		localVelocity.y = 0;
		localVelocity.x = 0;
		// With maxSpeed 60, reverse is capped at 20.
		localVelocity.z = Mathf.Clamp (localVelocity.z, -maxSpeed/3, maxSpeed);
		ForwardVelocity = localVelocity.z;
		rigidbody.velocity = transform.TransformDirection (localVelocity);
	}

	#region Nice Api to control the spaceship
	public void Accelerate (float factor) {
		if ((ForwardVelocity >= 0.0f && factor >= 0.0f) || (ForwardVelocity <= 0.0f && factor <= 0.0f)) {
			var velocityRatio = ForwardVelocity / maxSpeed;
			// At full forward speed the ratio is 1, where the default curve gives 0, so thrust
			// fades as top speed nears.
			var factorFromCurve = accelerationCurve.Evaluate (velocityRatio);
			factor *= factorFromCurve; //Help to limit max speed
		} else {
			factor *= 1.5f; //Help to stop the spaceship
		}
		rigidbody.AddRelativeForce (Vector3.forward * maxAcceleration * factor);
	}

	public void Pitch (float factor) {
		rigidbody.AddRelativeTorque (factor * maxTorque, 0, 0);
	}

	public void Pan (float factor) {
		rigidbody.AddRelativeTorque (0, factor * maxTorque, 0);
	}

	public void Roll (float factor) {
		rigidbody.AddRelativeTorque (0, 0, factor * maxTorque);
	}
	#endregion
}
