// The host's part, which the Unity engine plays for the game: it builds the level in code, wiring the
// scripts the way the scene would, then reads one command a line from standard input and runs frames.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Program {

	/// <summary>
	/// Start has to run first: Run only feeds commands into the level that Start built. Run returns
	/// at the end of input, or once a Quit sets Host.Quitting.
	/// </summary>
	public static void Main () {
		Start();
		Run(Console.In);
	}

	// As pressing Play: the scripts' statics at their first values, then level 0.
	public static void Start () {
		// These statics outlive a level. The tests call Start once per play, so a GAMEOVER left
		// from an earlier play is put back to PLAYING here. Without that, PlayerMovement,
		// PlayerWeapon and TankBehaviour would return early from every Update.
		GameCtrl.GameState = GameCtrl.GameStates.PLAYING;
		PlayerCollisions.OnGround = true;
		// Host.Start zeroes the time and input, then calls Application.LoadLevel(0). That clears
		// the scene and calls Build(0).
		Host.Start(Build);
	}

	public static void Run (TextReader input) {
		string line;
		// Quitting is checked before each read, so no line is consumed after a frame has called
		// Quit.
		while( !Host.Quitting && (line = input.ReadLine()) != null )
		{
			// Repeated or leading spaces give no empty words, so " step  5" works. A blank line
			// yields no words and is skipped.
			string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if( w.Length == 0 ) { continue; }
			try
			{
				Do(w);
			}
			catch( KeyNotFoundException e )
			{
				Console.WriteLine(e.Message);
			}
		}
	}

	static void Do (string[] w) {
		switch( w[0] )
		{
			// Held is a set, so a second hold is a no-op. GetButtonDown is true only in the first
			// frame after the hold, while the name is not yet in WasHeld.
			case "hold": Host.Held.Add(w[1]); break;
			case "release": Host.Held.Remove(w[1]); break;
			// An axis keeps its value until another axis command sets it, for example "axis
			// Horizontal 0".
			case "axis": Host.Axes[w[1]] = Number(w[2]); break;
			case "mouse": Host.MousePosition = new Vector3(Number(w[1]), Number(w[2]), 0f); break;
			case "step":
				// Each iteration is one Frame of 0.02 s, so "step 50" advances one second. The
				// count is parsed again on every pass.
				for( int i = 0; i < int.Parse(w[1]) && !Host.Quitting; i++ ) { Host.Frame(); }
				break;
			case "collide":
				// The collider is a fresh object that is never added to the scene. Its tag is the
				// second word, so "collide Body Ground 0.1" sends tag Ground with relativeVelocity
				// (0, 0.1, 0). The fourth word is optional and defaults to 0.
				GameObject other = new GameObject(w[2]) { tag = w[2] };
				Find(w[1]).SendMessage("OnCollisionEnter", new Collision { gameObject = other, relativeVelocity = new Vector3(0f, w.Length > 3 ? Number(w[3]) : 0f, 0f) });
				break;
			// The first Collider added to the second object is passed. For the power-ups that is
			// the BoxCollider, which is added before the SphereCollider.
			case "trigger": Find(w[1]).SendMessage("OnTriggerEnter", Find(w[2]).GetComponent<Collider>()); break;
			case "click":
				// GetMethod without binding flags finds public methods only. A second word is
				// passed as the single int argument, as in "click LoadLevelID 3".
				MethodInfo button = typeof(GameCtrl).GetMethod(w[1]) ?? throw new KeyNotFoundException("unknown button: " + w[1]);
				button.Invoke(Find("GameCtrl").GetComponent<GameCtrl>(), w.Length > 2 ? new object[] { int.Parse(w[2]) } : null);
				break;
			case "show":
				// The tests split the output on "level ", so each show starts a block whose first
				// line is "N STATE".
				Console.WriteLine("level " + Application.loadedLevel + " " + GameCtrl.GameState);
				// Objects that are inactive, or that have an inactive parent, are skipped. The
				// Gameover and Gamewon panels only appear once they are activated.
				foreach( GameObject go in Host.Scene.Where(g => g.activeInHierarchy) ) { Console.WriteLine(go.name + " " + go.tag + " " + go.transform.position); }
				break;
			case "get":
				// The component is matched by the exact runtime type name, taking the first match.
				object target = Find(w[1]).components.FirstOrDefault(c => c.GetType().Name == w[2]) ?? throw new KeyNotFoundException("unknown component: " + w[2]);
				BindingFlags all = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
				// Fields are tried before properties, including private and static ones. A field
				// whose value is null falls through to a property lookup, and a final null prints
				// None.
				object value = target.GetType().GetField(w[3], all)?.GetValue(target) ?? target.GetType().GetProperty(w[3], all)?.GetValue(target);
				Console.WriteLine(w[1] + "." + w[2] + "." + w[3] + " = " + (value ?? "None"));
				break;
			default: throw new KeyNotFoundException("unknown command: " + w[0]);
		}
	}

	static float Number (string text) {
		// The invariant culture makes "0.5" parse the same whatever the machine's locale.
		return float.Parse(text, CultureInfo.InvariantCulture);
	}

	static GameObject Find (string name) {
		// Copies made by Instantiate are appended to the scene, so the earliest object with a name
		// wins.
		return Host.Scene.FirstOrDefault(g => g.name == name) ?? throw new KeyNotFoundException("unknown object: " + name);
	}

	static GameObject Make (string name, float x, float y, float z, Transform parent = null, string tag = "Untagged") {
		GameObject go = new GameObject(name) { tag = tag };
		// The parent is set before the position, so x, y and z are world coordinates even for
		// children. For example, Body at (0, 0.5, 0) under Player at (0, 0.5, 0) gets a local
		// position of (0, 0, 0).
		go.transform.parent = parent;
		go.transform.position = new Vector3(x, y, z);
		Host.Scene.Add(go);
		return go;
	}

	// A prefab is not in the scene: it is only ever instantiated.
	static GameObject Prefab (string name, string tag = "Untagged") {
		// A prefab is never added to Host.Scene, so no frame runs its scripts and neither Find nor
		// show sees it.
		return new GameObject(name) { tag = tag };
	}

	static GameObject Shot (string name, string tag) {
		GameObject shot = Prefab(name, tag);
		// PlayerWeapon and TankBehaviour set the copy's velocity through GetComponent<Rigidbody>,
		// so a shot without one would throw when fired.
		shot.AddComponent<Rigidbody>();
		shot.AddComponent<KillOnY>();
		return shot;
	}

	static AudioClip Clip (string name) {
		return new AudioClip { name = name };
	}

	/// <summary>
	/// The level, the same for any id.
	/// </summary>
	static void Build (int id) {
		// The root carries the Rigidbody that PlayerMovement takes in Start. The tests aim collide
		// and trigger at its Body child.
		GameObject player = Make("Player", 0f, 0.5f, 0f);
		player.AddComponent<Rigidbody>();
		GameObject body = Make("Body", 0f, 0.5f, 0f, player.transform);
		body.AddComponent<PlayerCollisions>();
		body.AddComponent<BoxCollider>();
		body.AddComponent<MeshRenderer>();
		PlayerMovement pm = player.AddComponent<PlayerMovement>();
		pm.PlayerObj = body.transform;
		pm.UpgradeText = Prefab("UpgradeText");
		pm.UpgradeText.AddComponent<TextMesh>();
		PlayerCtrl pc = player.AddComponent<PlayerCtrl>();
		pc.Shields = new MeshRenderer[3];
		for( int i = 0; i < pc.Shields.Length; i++ )
		{
			pc.Shields[i] = Make("Shield" + (i + 1), 0f, 0.5f, 0f, player.transform).AddComponent<MeshRenderer>();
			// All three shields start hidden.
			pc.Shields[i].enabled = false;
		}
		PlayerAudio pa = player.AddComponent<PlayerAudio>();
		pa._as1 = player.AddComponent<AudioSource>();
		pa._as2 = player.AddComponent<AudioSource>();
		pa._as3 = player.AddComponent<AudioSource>();
		pa._as4 = player.AddComponent<AudioSource>();
		pa.PhysicsS = new[] { Clip("Thud1"), Clip("Thud2") };
		pa.HitsS = new[] { Clip("Hit1"), Clip("Hit2") };
		pa.ShieldHitsS = new[] { Clip("ShieldHit1"), Clip("ShieldHit2") };
		pa.ShieldRecharge = Clip("ShieldRecharge");
		pa.Weapon = Clip("Weapon");
		pa.Jump = Clip("Jump");
		pa.JumpToFly = Clip("JumpToFly");
		pa.PowerUp = Clip("PowerUp");
		// The Gun is a child of Player, so BroadcastMessage through transform.root reaches
		// PlayerAudio on the root.
		Make("Gun", 0f, 0.5f, 0f, player.transform).AddComponent<PlayerWeapon>().Projectile = Shot("Bullet", "PlayerProjectile");

		GameObject cam = Make("Main Camera", 0f, 30f, 0f);
		// Euler(90, 0, 0) turns forward (0, 0, 1) into (0, -1, 0), so the camera looks straight
		// down from height 30.
		cam.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
		cam.AddComponent<Camera>();
		GameObject crate = Prefab("Crate");
		crate.AddComponent<BoxCollider>();
		crate.AddComponent<KillOnY>();
		cam.AddComponent<AssetSpawner>().AssetToSpawn = crate;
		cam.AddComponent<CameraController>().Player = player.transform;

		GameObject ground = Make("Ground", 0f, -0.5f, 0f, null, "Ground");
		// A box 200 wide and 1 tall centred at y -0.5 has its top at y 0.
		ground.transform.localScale = new Vector3(200f, 1f, 200f);
		ground.AddComponent<BoxCollider>();

		GameCtrl gc = Make("GameCtrl", 0f, 0f, 0f).AddComponent<GameCtrl>();
		gc.UI_Gameover = Make("Gameover", 0f, 0f, 0f, gc.transform);
		gc.UI_Gameover.SetActive(false);
		gc.UI_Gamewon = Make("Gamewon", 0f, 0f, 0f, gc.transform);
		gc.UI_Gamewon.SetActive(false);

		for( int i = 1; i <= 2; i++ )
		{
			// Building1 stands at x 10 and Building2 at x -10. They are centred at y 6 with height
			// 12, so their bases are at y 0.
			GameObject building = Make("Building" + i, i == 1 ? 10f : -10f, 6f, 10f);
			building.transform.localScale = new Vector3(4f, 12f, 4f);
			DestroyableBuilding db = building.AddComponent<DestroyableBuilding>();
			db.DeathParticles = Prefab("Dust");
			db.DeathParticles.AddComponent<ParticleSystem>();
			db.DestroyedDecal = Prefab("Rubble");
			db.Hitpoints = 3;
			building.AddComponent<HitFlash>().HitMat = new Material { name = "HitMat" };
			building.AddComponent<MeshRenderer>().material = new Material { name = "Concrete" };
			building.AddComponent<AudioSource>().clip = Clip("Collapse");
			building.AddComponent<BoxCollider>();
		}

		EnemySpawner es = Make("EnemySpawner", 0f, 0.5f, 40f).AddComponent<EnemySpawner>();
		es.CheckDistancetoPlayer = true;
		es.EnemyEngaged = true;
		es.Enemy = Prefab("Tank");
		es.Enemy.AddComponent<TankBehaviour>().Projectile = Shot("Shell", "EnemyProjectile");

		string[] powers = { "Flight", "Weapon", "Shield", "Power" };
		for( int i = 0; i < powers.Length; i++ )
		{
			// With i * 4 - 6 the power-ups sit at x -6, -2, 2 and 6, with z -6. Their tags are
			// POWER_FLIGHT, POWER_WEAPON, POWER_SHIELD and POWER_POWER.
			GameObject power = Make(powers[i], i * 4f - 6f, 0.5f, -6f, null, "POWER_" + powers[i].ToUpper());
			power.AddComponent<BoxCollider>();
			power.AddComponent<SphereCollider>();
			power.AddComponent<MeshRenderer>();
			power.AddComponent<Rigidbody>();
			power.AddComponent<LineRenderer>().enabled = false;
			// Only the last power-up, "Power" at (6, 0.5, -6), gets the player as its Target.
			power.AddComponent<GoToPlayer>().Target = powers[i] == "Power" ? player.transform : null;
		}

		GameObject goal = Make("Goal", 0f, 0.5f, 60f, null, "FINAL_OBJECT");
		goal.AddComponent<BoxCollider>();
		goal.AddComponent<Rigidbody>();
	}
}
