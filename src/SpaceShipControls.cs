using UnityEngine;
using UnityEngine.VR;

[RequireComponent(typeof(SpaceShipPhysics))]
public class SpaceShipControls : MonoBehaviour {

	SpaceShipPhysics controlledShip;
	AudioSource audioSource;
	SpaceShipWeaponSystem weaponSystem;

	// Use this for initialization
	void Start () {
		controlledShip = GetComponent<SpaceShipPhysics> ();
		audioSource = GetComponent<AudioSource> ();
		weaponSystem = GetComponent<SpaceShipWeaponSystem> ();

		Recenter ();
	}
	
	// Update is called once per frame
	void Update () {

		if (Input.GetButtonDown("Recenter")) {
			Recenter ();
		}

		//Simulate doppeler effect
		PitchAudioSource (controlledShip.ForwardVelocity);

		// A held button fires repeatedly, limited by the weapon cooldown.
		if (Input.GetButton ("Submit")) {
			weaponSystem.Shoot ();
		}
	}

	void Recenter () {
		// Recentering applies to a stationary tracking space, so room-scale is switched first.
		if (VRDevice.GetTrackingSpaceType() == TrackingSpaceType.RoomScale )
		{
			VRDevice.SetTrackingSpaceType( TrackingSpaceType.Stationary );
		}
		InputTracking.Recenter(); 	
	}

	void PitchAudioSource (float currentVelocity) {
		var currentVelocityRatio = Mathf.Abs (currentVelocity / controlledShip.maxSpeed);
		// Pitch is three times the speed ratio. For example, 20 of 60 gives 1.0, and standing
		// still gives 0. Reversing uses the absolute value.
		audioSource.pitch = currentVelocityRatio * 3;
	}

	void FixedUpdate () {
		var shipAccelerationInput = Input.GetAxis ("Acceleration");
		var shipPitchInput = Input.GetAxis ("Vertical");
		var shipPanInput = Input.GetAxis ("Horizontal");
		var shipRollInput = Input.GetAxis ("Roll");

		// Inputs become forces, so they are applied in the physics step.
		controlledShip.Accelerate (shipAccelerationInput);
		controlledShip.Pitch (shipPitchInput);
		controlledShip.Pan (shipPanInput);
		controlledShip.Roll (shipRollInput);
	}
}
