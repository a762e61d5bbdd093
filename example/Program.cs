// The host: builds the scene in code and plays it. Arguments: seconds to play (10), then NAME=VALUE axes and buttons.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

// The first argument is whole seconds to play and defaults to 10; int.Parse throws on anything
// else, such as "2.5".
var seconds = args.Length > 0 ? int.Parse (args[0]) : 10;
// Each later argument splits at '=' into a name and a value, so "Acceleration=1 Submit=1" holds
// full thrust and fire. The invariant culture makes "0.5" parse the same under any locale.
foreach (var pair in args.Skip (1).Select (a => a.Split ('='))) {
	Input.Set (pair[0], float.Parse (pair[1], CultureInfo.InvariantCulture));
}

// The bullet is an inactive template that both ships' weapon systems are given, so it has to exist
// before either ship.
var bullet = Scene.Bullet ();
var player = Scene.Player (bullet);
var enemy = Scene.Enemy (bullet, new Vector3 (0, 0, 300));

for (var second = 1; second <= seconds; second++) {
	Engine.Run (1);
	// Once destroyed, the enemy compares equal to null. The explosion template stays inactive, so
	// a tag search finds only a spawned explosion that still exists.
	var enemyState = enemy == null ? (GameObject.FindGameObjectWithTag ("Explosion") == null ? "destroyed" : "exploding")
		: $"health {enemy.GetComponent<Destroyable> ().Health}, distance {Vector3.Distance (player.transform.position, enemy.transform.position):F0}";
	Console.WriteLine ($"{second} s: speed {player.GetComponent<SpaceShipPhysics> ().ForwardVelocity:F1}, pitch {player.GetComponent<AudioSource> ().pitch:F2}, "
		+ $"stars {player.GetComponent<ParticleSystemRenderer> ().lengthScale:F1}, health {player.GetComponent<Destroyable> ().Health}; enemy {enemyState}");
}

// The parts of the scene, which the tests build alike.
public static class Scene {
	/// <summary>
	/// Both teams share this hull, and the tag picks the team: a mass-2 rigidbody with angular drag
	/// 30 and a radius-5 collider.
	/// </summary>
	public static GameObject Ship (string name, string tag, Vector3 position) {
		var ship = new GameObject (name) { tag = tag };
		ship.transform.position = position;
		var body = ship.AddComponent<Rigidbody> ();
		body.mass = 2;
		body.angularDrag = 30;
		ship.AddComponent<SphereCollider> ().radius = 5;
		ship.AddComponent<SpaceShipPhysics> ();
		return ship;
	}

	public static Transform Child (GameObject parent, string name, Vector3 localPosition) {
		var child = new GameObject (name).transform;
		child.parent = parent.transform;
		child.localPosition = localPosition;
		child.localRotation = Quaternion.identity;
		return child;
	}

	public static SpaceShipWeaponSystem Weapons (GameObject ship, GameObject bullet) {
		var weapons = ship.AddComponent<SpaceShipWeaponSystem> ();
		weapons.prefabBullet = bullet;
		// The cannons sit 2 units left and right of the centre and 4 ahead, in the ship's own
		// axes.
		weapons.Cannons = new[] { Child (ship, "CannonLeft", new Vector3 (-2, 0, 4)), Child (ship, "CannonRight", new Vector3 (2, 0, 4)) };
		return weapons;
	}

	public static GameObject Bullet () {
		var bullet = new GameObject ("PlasmaBullet") { tag = "Bullet" };
		bullet.SetActive (false);
		bullet.AddComponent<PlasmaBullet> ().sfxHit = new AudioClip { name = "PlasmaHit" };
		bullet.AddComponent<SphereCollider> ().isTrigger = true;
		return bullet;
	}

	public static GameObject Player (GameObject bullet) {
		var player = Ship ("Player", "TeamA", Vector3.zero);
		player.AddComponent<AudioSource> ();
		var weapons = Weapons (player, bullet);
		weapons.isPlayer = true;
		weapons.muzzleFireEffect = player.AddComponent<Light> ();
		player.AddComponent<SpaceShipControls> ();
		player.AddComponent<Destroyable> ().isPlayer = true;
		player.AddComponent<StarfieldParticleEffect> ().starfieldParticleSystem = player.AddComponent<ParticleSystemRenderer> ();
		Child (player, "Camera", Vector3.zero).gameObject.tag = "MainCamera";
		return player;
	}

	public static GameObject Enemy (GameObject bullet, Vector3 position) {
		var enemy = Ship ("Enemy", "TeamB", position);
		enemy.transform.LookAt (Vector3.zero);
		// This second, trigger collider of radius 70 is the sensor. The radius-5 hull added by
		// Ship stays first, so GetComponent<SphereCollider> returns the hull.
		var sensor = enemy.AddComponent<SphereCollider> ();
		sensor.isTrigger = true;
		sensor.radius = 70;
		Weapons (enemy, bullet);
		enemy.AddComponent<SpaceShipAutoPilot> ();
		enemy.AddComponent<SpaceShipAi> ();
		// The explosion is built inactive, as a template for Destroyable to copy when the enemy
		// dies.
		var explosion = new GameObject ("Explosion") { tag = "Explosion" };
		explosion.SetActive (false);
		explosion.AddComponent<UnityStandardAssets.Utility.TimedDestructor> ();
		enemy.AddComponent<Destroyable> ().prefabCreateOnDestroy = explosion;
		return enemy;
	}
}
