/*
 * Tracks hit points and reacts only when the Health setter takes them to zero or below: non-player
 * objects are destroyed, optionally spawning a prefab, while players are reset to the position
 * they had at Start.
 */
using UnityEngine;

public class Destroyable : MonoBehaviour {

	public GameObject prefabCreateOnDestroy;
	public float startHealth = 100;
	public bool isPlayer = false;
	float currentHealth;
	Vector3 spawnPosition;
	
	public float Health {
		get {
			return currentHealth;
		}
		set {
			currentHealth = value;
			if (currentHealth <= 0) {
				if (!isPlayer) {
					DestroyMe ();
				} else {
					PlayerRespawn ();
				}
			}
		}	
	}

	void Start () {
		currentHealth = this.startHealth;
		spawnPosition = this.transform.position;
	}

	public void DestroyMe () {
		if (prefabCreateOnDestroy != null) {
			Instantiate (prefabCreateOnDestroy, this.transform.position, this.transform.rotation);
		}
		Destroy (this.gameObject);
	}

	void PlayerRespawn () {
		// Respawn health is fixed at 100, not startHealth.
		this.Health = 100;
		this.GetComponent<Rigidbody>().velocity = Vector3.zero;
		this.transform.rotation = Quaternion.identity;
		this.transform.position = spawnPosition;
	}
}
