using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.VR;
using UnityStandardAssets.Utility;
using Xunit;

// A fresh stand-in for each test; the tests of one class never run in parallel.
public class GameTests {
	readonly StringWriter log = new ();
	readonly GameObject bullet;

	public GameTests () {
		// Reset must come first: the engine's object list, timers and inputs are static and would
		// otherwise carry over from the previous test.
		Engine.Reset ();
		System.Console.SetOut (log);
		bullet = Scene.Bullet ();
	}

	GameObject Player (float speed) {
		var player = Scene.Player (bullet);
		player.GetComponent<Rigidbody> ().velocity = new Vector3 (0, 0, speed);
		return player;
	}

	static GameObject[] Bullets () => GameObject.FindGameObjectsWithTag ("Bullet");

	static GameObject FireOnce () {
		Input.Set ("Submit", 1);
		// 0.2 s is 10 steps with Submit held, and Assert.Single then requires exactly one bullet;
		// Submit is released so that later steps don't fire again.
		Engine.Run (0.2f);
		Input.Set ("Submit", 0);
		return Assert.Single (Bullets ());
	}

	[Fact]
	public void AccelerationNearsMaxSpeedAndDriftIsRemoved () {
		var body = Player (0).GetComponent<Rigidbody> ();
		Input.Set ("Acceleration", 1);
		Engine.Run (5);
		Assert.InRange (body.velocity.z, 58, 60);
		body.velocity = new Vector3 (3, 4, 100);
		Engine.Step ();
		// With thrust still held, one step must remove the sideways drift and bring the overspeed
		// back to exactly 60.
		Assert.Equal (new Vector3 (0, 0, 60), body.velocity);
	}

	[Fact]
	public void ReverseStopsAtAThirdAndOpposingThrustIsBoosted () {
		var body = Player (30).GetComponent<Rigidbody> ();
		Input.Set ("Acceleration", -1);
		Engine.Step ();
		// Expected speed after one step: 30 − 450 × 1.5 × 0.02 / 2 = 23.25, with the mass of 2
		// coming from Scene.Ship.
		Assert.Equal (30 - 450 * 1.5f * Time.deltaTime / body.mass, body.velocity.z, 3);
		Engine.Run (3);
		Assert.Equal (-20, body.GetComponent<SpaceShipPhysics> ().ForwardVelocity);
	}

	[Theory]
	[InlineData ("Vertical", 0)]
	[InlineData ("Horizontal", 1)]
	[InlineData ("Roll", 2)]
	public void EachAxisTurnsTheShipAboutItsOwn (string axis, int index) {
		var ship = Player (0);
		Input.Set (axis, 1);
		Engine.Run (0.5f);
		var q = ship.transform.rotation;
		var parts = new[] { q.x, q.y, q.z };
		Assert.True (parts[index] > 0.1f);
		Assert.Equal (0, parts[0] + parts[1] + parts[2] - parts[index], 3);
	}

	[Fact]
	public void RecenterSwitchesRoomScaleToStationaryFirst () {
		Player (0);
		// One step first gives the new scripts their Awake and Start before RoomScale is set and
		// the button is held.
		Engine.Step ();
		VRDevice.SetTrackingSpaceType (TrackingSpaceType.RoomScale);
		Input.Set ("Recenter", 1);
		Engine.Run (0.1f);
		// Splitting on the phrase gives one more piece than there are matches, so this counts two
		// Stationary recentres in 0.1 s (5 steps).
		Assert.Equal (2, log.ToString ().Split ("Recentred the Stationary").Length - 1);
	}

	[Fact]
	public void PitchIsThreeTimesTheSpeedRatio () {
		var audio = Player (30).GetComponent<AudioSource> ();
		Engine.Step ();
		Assert.Equal (1.5f, audio.pitch, 3);
	}

	[Theory]
	[InlineData (30, 30)]
	[InlineData (2, 1)]
	public void StarsStretchWithSpeedAboveTwo (float speed, float lengthScale) {
		var stars = Player (speed).GetComponent<ParticleSystemRenderer> ();
		Engine.Step ();
		Assert.Equal (lengthScale, stars.lengthScale);
	}

	[Fact]
	public void HeldSubmitFiresAlongTheCameraOncePerCooldownFromAlternatingCannons () {
		var player = Player (20);
		var weapons = player.GetComponent<SpaceShipWeaponSystem> ();
		GameObject.FindGameObjectWithTag ("MainCamera").transform.LookAt (new Vector3 (0, 1000, 0));
		var shot = FireOnce ().GetComponent<PlasmaBullet> ();
		Assert.True (shot.transform.forward.y > 0.99f);
		Assert.Equal (player, shot.owner);
		Assert.Equal (20, shot.baseVelocity);
		// The first shot comes from the right cannon (x = +2), and the left one (x = −2) must fire
		// next, as checked below.
		Assert.True (shot.transform.position.x > 0);
		Assert.True (weapons.muzzleFireEffect.enabled);
		// FireOnce released Submit, so it is held again to test the cooldown: there is no second
		// bullet after another 0.1 s, and one more appears after 0.2 s.
		Input.Set ("Submit", 1);
		Engine.Run (0.1f);
		Assert.Single (Bullets ());
		Assert.False (weapons.muzzleFireEffect.enabled);
		Engine.Run (0.1f);
		Assert.Contains (Bullets (), b => b.transform.position.x < 0);
	}

	[Fact]
	public void NoCannonsGiveAWarningAndNoBullet () {
		Player (0).GetComponent<SpaceShipWeaponSystem> ().Cannons = new Transform[0];
		Input.Set ("Submit", 1);
		Engine.Run (0.2f);
		Assert.Empty (Bullets ());
		Assert.Contains ("Warning: No Cannons defined for: Player", log.ToString ());
	}

	[Fact]
	public void BulletPassesOwnerAndSensorAndHitsAHull () {
		Player (20);
		// The target's radius-5 hull is 80 ahead, and the bare radius-50 trigger at the origin
		// lies on the bullet's path, so the bullet must cross it.
		var life = Scene.Ship ("Target", "TeamB", new Vector3 (0, 0, 80)).AddComponent<Destroyable> ();
		var sensor = new GameObject ("Sensor").AddComponent<SphereCollider> ();
		sensor.isTrigger = true;
		sensor.radius = 50;
		var shot = FireOnce ();
		var z = shot.transform.position.z;
		Engine.Step ();
		Assert.Equal (100 * Time.deltaTime, shot.transform.position.z - z, 2);
		Engine.Run (1);
		Assert.True (shot == null);
		Assert.Equal (90, life.Health);
	}

	[Fact]
	public void BulletIsGoneAfterThreeSeconds () {
		Player (0);
		var shot = FireOnce ();
		Engine.Run (2.9f);
		Assert.False (shot == null);
		Engine.Run (0.2f);
		Assert.True (shot == null);
	}

	[Fact]
	public void ZeroHealthReplacesANonPlayerWithItsPrefab () {
		var ship = Scene.Enemy (bullet, new Vector3 (1, 2, 3));
		var life = ship.GetComponent<Destroyable> ();
		life.prefabCreateOnDestroy = bullet;
		// Setting Health acts at once, with no step, and the stub destroys immediately, so the
		// ship already equals null.
		life.Health = 0;
		Assert.True (ship == null);
		Assert.Equal (new Vector3 (1, 2, 3), Assert.Single (Bullets ()).transform.position);
	}

	[Fact]
	public void ZeroHealthRespawnsAPlayerAtItsSpawnPoint () {
		var player = Player (30);
		Input.Set ("Horizontal", 1);
		Engine.Run (1);
		var life = player.GetComponent<Destroyable> ();
		life.Health -= 100;
		Assert.Equal (100, life.Health);
		Assert.Equal (Vector3.zero, player.transform.position);
		Assert.Equal (Vector3.zero, player.GetComponent<Rigidbody> ().velocity);
		Assert.Equal (Quaternion.identity, player.transform.rotation);
	}

	[Fact]
	public void AiLeadsItsTargetAndTakesAnotherWhenItIsDestroyed () {
		var autoPilot = Scene.Enemy (bullet, new Vector3 (0, 0, 300)).GetComponent<SpaceShipAutoPilot> ();
		var first = Player (20);
		Engine.Step ();
		Assert.Equal (first.transform.position + new Vector3 (0, 0, 10), autoPilot.targetPosition);
		var second = Scene.Ship ("Wingman", "TeamA", new Vector3 (100, 0, 0));
		// Destroy takes effect at once in the stub, so the next step must pick the wingman.
		Object.Destroy (first);
		Engine.Step ();
		Assert.Equal (second.transform.position, autoPilot.targetPosition);
	}

	[Fact]
	public void AiFiresOnlyWhileATargetHullIsInsideItsSensor () {
		// The enemy's sensor (radius 70) meets a radius-5 hull at a distance of at most 75: 200 is
		// out of range and 50 is in.
		var target = Scene.Ship ("Target", "TeamA", new Vector3 (0, 0, -200));
		Scene.Enemy (bullet, Vector3.zero);
		Engine.Run (0.5f);
		Assert.Empty (Bullets ());
		target.transform.position = new Vector3 (0, 0, -50);
		Engine.Run (0.5f);
		Assert.NotEmpty (Bullets ());
	}

	[Fact]
	public void AiWithoutTargetsKeepsFlying () {
		var enemy = Scene.Enemy (bullet, new Vector3 (0, 0, 300));
		Engine.Run (2);
		Assert.True (enemy.GetComponent<SpaceShipPhysics> ().ForwardVelocity > 20);
	}

	[Fact]
	public void AutopilotTurnsToItsTargetAtASpeedByTheAngle () {
		var ship = Scene.Ship ("Pilot", "TeamB", Vector3.zero);
		var autoPilot = ship.AddComponent<SpaceShipAutoPilot> ();
		var physics = ship.GetComponent<SpaceShipPhysics> ();
		autoPilot.targetPosition = new Vector3 (1000, 0, 0);
		Engine.Run (5);
		Assert.True (ship.transform.forward.x > 0.9f);
		Assert.True (physics.ForwardVelocity > 55);
		autoPilot.targetPosition = ship.transform.position - ship.transform.forward * 1000;
		Engine.Run (0.5f);
		Assert.InRange (physics.ForwardVelocity, 23, 33);
	}

	[Theory]
	[InlineData (false, false, true)]
	[InlineData (true, true, true)]
	[InlineData (true, false, false)]
	public void AutopilotAvoidsObstaclesAndOncomingShips (bool isShip, bool oncoming, bool avoids) {
		Scene.Enemy (bullet, new Vector3 (0, 0, -40));
		var obstacle = isShip ? Scene.Ship ("Other", "TeamC", Vector3.zero) : new GameObject ("Rock");
		obstacle.AddComponent<SphereCollider> ();
		obstacle.transform.LookAt (new Vector3 (0, 0, oncoming ? -1 : 1));
		Engine.Step ();
		Assert.Equal (avoids, log.ToString ().Contains ("Kollisions-Vermeidung aktiv: Enemy"));
	}

	[Theory]
	[InlineData (false)]
	[InlineData (true)]
	public void TimedDestructorRemovesItsObjectAfterTheTimeOut (bool detachChildren) {
		var effect = new GameObject ("Effect");
		var child = Scene.Child (effect, "Smoke", Vector3.zero);
		typeof (TimedDestructor).GetField ("m_DetachChildren", BindingFlags.Instance | BindingFlags.NonPublic)
			.SetValue (effect.AddComponent<TimedDestructor> (), detachChildren);
		Engine.Run (0.9f);
		Assert.False (effect == null);
		// The object must vanish between 0.9 s and 1.1 s, and its child survives only when it was
		// detached.
		Engine.Run (0.2f);
		Assert.True (effect == null);
		Assert.Equal (detachChildren, child != null);
	}
}
