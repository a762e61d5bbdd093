/*
 * Stretches starfield particles with forward speed: above 2 the length scale equals the speed,
 * otherwise it stays at 1, so reversing or drifting shows unstretched points.
 */
using UnityEngine;

[RequireComponent(typeof(SpaceShipPhysics))]
public class StarfieldParticleEffect : MonoBehaviour {

	public ParticleSystemRenderer starfieldParticleSystem;
	SpaceShipPhysics usedShip;

	// Use this for initialization
	void Start () {
		usedShip = GetComponent<SpaceShipPhysics> ();
	}
	
	// Update is called once per frame
	void Update () {
		var currentShipVelocity = usedShip.ForwardVelocity;

		if (currentShipVelocity > 2) {
			starfieldParticleSystem.lengthScale = currentShipVelocity;
		} else {
			starfieldParticleSystem.lengthScale = 1;
		}
	}
}
