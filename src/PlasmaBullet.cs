/*
 * Flies a bullet along its forward axis and removes it after three seconds. On hitting a
 * non-trigger collider other than its owner, it deals 10 damage and destroys itself.
 */
using UnityEngine;

public class PlasmaBullet : MonoBehaviour {

	[HideInInspector]
	public float baseVelocity;
	[HideInInspector] 
	public GameObject owner;

	public AudioClip sfxHit;

	// Use this for initialization
	void Start () {
		Invoke ("SelfDestruct", 3.0f);
	}
	
	// Update is called once per frame
	void Update () {
		// This is the shooter's forward speed plus 80, so a ship at 60 fires at 140 units per
		// second.
		var bulletSpeed = baseVelocity + 80;
		transform.position += transform.forward * bulletSpeed * Time.deltaTime;
	}

	void SelfDestruct () {
		Destroy (this.gameObject);
	}

	void OnTriggerEnter (Collider c) {
		if (!c.isTrigger && c.gameObject != owner) {
			var hitDestroyable = c.GetComponent<Destroyable> ();
			if (hitDestroyable != null) {
				hitDestroyable.Health -= 10.0f;
			}
			AudioSource.PlayClipAtPoint (sfxHit, transform.position);
			Destroy (this.gameObject);
		}
	}
}
