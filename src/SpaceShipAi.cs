/*
 * Steers an AI ship after a ship tagged attackTag. A coroutine re-picks the target every 45 to 89
 * seconds, Update points the autopilot ahead of it, and the trigger volume fires at any tagged
 * non-trigger collider inside it.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(SpaceShipWeaponSystem))]
[RequireComponent(typeof(SpaceShipAutoPilot))]
public class SpaceShipAi : MonoBehaviour {

	SpaceShipWeaponSystem weaponSystem;
	SpaceShipAutoPilot autoPilot;

	Rigidbody targetShip = null;
	public string attackTag = "TeamA";
	public float instinctRadius = 200;

	// Use this for initialization
	void Start () {
		weaponSystem = GetComponent<SpaceShipWeaponSystem> ();
		autoPilot = GetComponent<SpaceShipAutoPilot> ();

		StartCoroutine (RandomTargetMachine ());
	}
	
	// Update is called once per frame
	void Update () {
		if (targetShip == null) {
			targetShip = RefreshTarget ();
		}

		if (targetShip != null) {
			//Set AI Destination
			var flightOffset = targetShip.transform.forward * (targetShip.velocity.magnitude * 0.5f);
			autoPilot.targetPosition = targetShip.transform.position + flightOffset;
		}
	}

	IEnumerator RandomTargetMachine () {
		while (true) {
			targetShip = RefreshTarget ();
			yield return new WaitForSeconds (Random.Range (45, 90));
		}
	}

	//Find random ship that is within instinct radius
	Rigidbody RefreshTarget () {
		var potentialTargets = GameObject.FindGameObjectsWithTag (attackTag);
		foreach (var pTarget in potentialTargets) {
			var distanceToTarget = Vector3.Distance (this.transform.position, pTarget.transform.position);
			// Takes the first in-range ship other than the current target. With no current target
			// nothing matches, so a random tagged ship is chosen regardless of distance.
			if (distanceToTarget <= instinctRadius && targetShip != null && pTarget != targetShip.gameObject) {
				return pTarget.GetComponent<Rigidbody> ();
			}
		}

		if (potentialTargets.Length > 0) {
			var selectedTarget = Random.Range (0, potentialTargets.Length);
			return potentialTargets [selectedTarget].GetComponent<Rigidbody> ();
		} else {
			return null;
		}
		
	}

	void OnTriggerStay (Collider other) {
		if (!other.isTrigger && other.CompareTag (attackTag)) {
			weaponSystem.Shoot ();
		}
	}
}
