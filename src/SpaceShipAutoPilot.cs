/*
 * Flies toward targetPosition each physics step, steering with Pan and Pitch and accelerating or
 * braking toward a speed that falls as the angle to the target grows. Trigger contacts add a
 * random evasive turn.
 */
using UnityEngine;

[RequireComponent(typeof(SpaceShipPhysics))]
public class SpaceShipAutoPilot : MonoBehaviour {

	public Vector3 targetPosition;
	public float minSpeed = 30;

	SpaceShipPhysics controlledShip;
	Vector3 collisionAvoidanceVector;

	// Use this for initialization
	void Start () {
		controlledShip = GetComponent<SpaceShipPhysics> ();
	}
	
	void FixedUpdate () {
		Debug.DrawLine (transform.position, targetPosition, Color.cyan);

		var localTargetVector = transform.InverseTransformPoint (targetPosition);

		//Determine differences between current forward direction and targetPosition
		var targetVector = (targetPosition - transform.position).normalized;
		var angleToTarget = Vector3.Angle (transform.forward, targetVector);
		// Angles of 135 degrees or more give 0. At 45 degrees the ratio is about 0.67, so maxSpeed
		// 60 gives a target of 40 before the minSpeed clamp.
		var angleRatio = 1.0f - (Mathf.Min (angleToTarget, 135) / 135.0f);
		var targetSpeed = angleRatio * controlledShip.maxSpeed;
		targetSpeed = Mathf.Clamp(targetSpeed, minSpeed, controlledShip.maxSpeed);

		//Do basic Steering
		controlledShip.Pan (Mathf.Clamp (localTargetVector.x, -1.0f, 1.0f));
		// Negated because positive torque about local x tips the nose down, so a target above
		// needs a negative factor.
		controlledShip.Pitch (Mathf.Clamp (-localTargetVector.y, -1.0f, 1.0f));

		//Do basic speed management
		var factorAcceleration = (controlledShip.ForwardVelocity < targetSpeed) ? 1.0f : -1.0f;
		controlledShip.Accelerate (factorAcceleration);
	}

	void OnTriggerEnter (Collider other) {
		if (!other.isTrigger) {
			// Each axis is -1, 0 or 1, since the integer maximum is exclusive.
			collisionAvoidanceVector = new Vector3 (Random.Range (-1, 2), Random.Range (-1, 2), Random.Range (-1, 2));
		}	
	}

	void OnTriggerStay (Collider other) {
		if (!other.isTrigger) {
			var otherIsShip = (other.GetComponent<SpaceShipPhysics> () != null);
			if ((otherIsShip && Vector3.Angle (transform.forward, other.transform.forward) >= 90)
				|| !otherIsShip)
			{
				controlledShip.Pitch (collisionAvoidanceVector.x * 4);
				controlledShip.Pan (collisionAvoidanceVector.y * 4);
				controlledShip.Accelerate (-1.0f);
				Debug.Log ("Kollisions-Vermeidung aktiv: " + this.gameObject.name);
			}
		}
	}
}
