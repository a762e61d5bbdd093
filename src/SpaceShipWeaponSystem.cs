/*
 * Fires bullets from the Cannons in rotation, at most once per cooldown, handing each bullet the
 * ship's forward speed and this object as owner. Player ships aim cannons along the main camera's
 * view, and a muzzle light flashes for half the cooldown.
 */
using UnityEngine;

[RequireComponent(typeof(SpaceShipPhysics))]
public class SpaceShipWeaponSystem : MonoBehaviour {

	SpaceShipPhysics controlledShip;
	Transform shootDirectionTransform;

	public GameObject prefabBullet;
	public Transform[] Cannons;
	public bool isPlayer = false;
	public float cooldownBetweenShots = 0.15f;
	public Light muzzleFireEffect;
	float lastShotTime = 0;
	int lastCannonIndex = 0;

	// Use this for initialization
	void Start () {
		controlledShip = GetComponent<SpaceShipPhysics> ();
		if (isPlayer) {
			var camera = GameObject.FindGameObjectWithTag ("MainCamera");
			shootDirectionTransform = camera.transform;
		}
	}

	public void Shoot () {
		// Uses real time since startup, so the cooldown ignores Time.timeScale.
		if (lastShotTime + cooldownBetweenShots < Time.realtimeSinceStartup) {
			if (Cannons.Length > 0) {

				if (muzzleFireEffect != null) {
					CancelInvoke ("TurnOffMuzzleLightEffect");
					muzzleFireEffect.enabled = true;
					Invoke ("TurnOffMuzzleLightEffect", cooldownBetweenShots / 2);
				}

				lastCannonIndex ++;
				// Increments before use, so with three cannons the first shot comes from index 1,
				// then 2, 0, 1.
				lastCannonIndex %= Cannons.Length;
				var cannon = Cannons [lastCannonIndex];

				if (shootDirectionTransform != null) {
					// Points the cannon at a spot 1000 units along the camera's view.
					cannon.LookAt (shootDirectionTransform.transform.position + 
						shootDirectionTransform.transform.forward * 1000);
				}

				var bullet = (GameObject) Instantiate (prefabBullet, cannon.transform.position, cannon.transform.rotation);
				var plasmaBullet = bullet.GetComponent<PlasmaBullet> ();
				plasmaBullet.baseVelocity = controlledShip.ForwardVelocity;
				plasmaBullet.owner = this.gameObject;
			} else {
				Debug.LogWarning ("No Cannons defined for: " + this.gameObject.name);
			}
			lastShotTime = Time.realtimeSinceStartup;
		}
	}

	void TurnOffMuzzleLightEffect () {
		muzzleFireEffect.enabled = false;
	}
}
