/*
 * Drives the example level through Program's text commands, then checks the printed output and the
 * scene left in Host. Play redirects the console to a fresh writer, restarts the game with
 * Program.Start and runs one frame so every script's Start has run, then runs the given commands.
 * More continues the same game and returns all output since that Play. Got, Shows and Count pick
 * that text apart into `get` values, `show` blocks and lines by prefix. Host and the game's
 * statics are shared, which is why parallel test runs are disabled for the assembly.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A test for each thing the game does, then the rules behind them, each driving the example's level with its commands.
public class GameTests {

	static StringWriter _output;

	static string Play (string commands = "") {
		_output = new StringWriter();
		System.Console.SetOut(_output);
		Program.Start();
		// The leading "step 1" runs each script's Start before any command, since Host.Frame calls
		// Start in a script's first frame.
		return More("step 1; " + commands);
	}

	// Commands apart by ';'.
	static string More (string commands) {
		// Run reads one command per line. For example, "step 1; show" becomes "step 1" and "
		// show", and the leading space is dropped by the word split.
		Program.Run(new StringReader(commands.Replace(';', '\n')));
		return _output.ToString();
	}

	// The values that `get` printed for keys with this start, in order.
	static string Got (string output, string start) {
		// An empty start matches every `get` line. For example, "A.B.c = True" and "D.E.f = Body"
		// give "True,Body". Failed gets print no " = " and add nothing.
		return string.Join(",", output.Split('\n').Where(l => l.StartsWith(start) && l.Contains(" = ")).Select(l => l.Split(" = ")[1]));
	}

	static string[][] Shows (string output) {
		// The text before the first "level " is dropped. The first line of each block is "N
		// STATE", and the rest are object lines.
		return output.Split("level ").Skip(1).Select(s => s.Split('\n')).ToArray();
	}

	static int Count (string[] lines, string start) {
		return lines.Count(l => l.StartsWith(start));
	}

	static GameObject Find (string name) {
		// This throws if the name is absent, and the exception propagates out of the calling test.
		return Host.Scene.First(g => g.name == name);
	}

	[Fact]
	public void PropsAppearUnderTheHeldCursor () {
		// Screen point (400, 300) is the centre of the stub's 800x600 screen, so the ray runs
		// straight down from the camera at (0, 30, 0).
		Assert.Equal(2, Count(Shows(Play("mouse 400 300; hold Mouse0; step 30; release Mouse0; step 30; show"))[0], "Crate "));
		// The cursor ray hits the body's top at (0, 1, 0); the second crate may land on the first.
		Transform t = Find("Crate").transform;
		Assert.True(System.Math.Abs(t.position.y - 6f) < 0.01f && System.Math.Abs(t.position.x) <= 3f && t.localScale.x >= 1f && t.localScale.x <= 2.5f);
	}

	[Fact]
	public void TheCameraFollowsThePlayer () {
		// Ten frames at 0.02 s with speed 10 move the player 2 along x, so the camera's x is
		// expected to be 2 in both shows.
		string[][] shows = Shows(Play("axis Horizontal 1; step 10; axis Horizontal 0; trigger Body Flight; hold Jump; step 10; show; step 40; show"));
		Assert.Contains("Main Camera Untagged (2.00, 5.00, 0.00)", shows[0]);
		Assert.Contains("Main Camera Untagged (2.00, 20.00, 0.00)", shows[1]);
	}

	[Fact]
	public void ABuildingFallsAfterItsHitpoints () {
		// Three hits, each followed by a couple of frames, against the building's three hit
		// points.
		string output = Play("collide Building1 PlayerProjectile; step 2; collide Building1 EnemyProjectile; step 2; collide Building1 PlayerProjectile;" +
			"step 1; show; get Dust Transform localScale; get Dust ParticleSystem startSize");
		Assert.Contains("sound Collapse", output);
		Assert.Equal(3, Shows(output)[0].Intersect(new[] { "Building1 Untagged (10.00, 5.98, 10.00)", "Dust Untagged (10.00, 0.00, 10.00)", "Rubble Untagged (10.00, 0.02, 10.00)" }).Count());
		Assert.Equal("(5.00, 2.00, 5.00),4", Got(output, "Dust."));
		float tilt = Find("Building1").transform.localEulerAngles.z;
		Assert.True(tilt <= 10f || tilt >= 350f);
		// 650 frames are 13 s and 500 more are 10 s. By the first show Building1 is gone and Dust
		// remains, and by the second the Dust is gone too.
		string[][] shows = Shows(More("step 650; show; step 500; show"));
		Assert.Equal(new[] { 0, 1, 0 }, new[] { Count(shows[1], "Building1 "), Count(shows[1], "Dust "), Count(shows[2], "Dust ") });
	}

	[Fact]
	public void AHitFlashesTheBuilding () {
		string output = Play("collide Building2 PlayerProjectile; get Building2 MeshRenderer material; step 4; collide Building2 PlayerProjectile; step 3;" +
			"get Building2 MeshRenderer material; step 3; get Building2 MeshRenderer material");
		// The first get runs right after the first hit. The second follows the second hit by three
		// frames, and the third comes three frames later.
		Assert.Equal("HitMat,HitMat,Concrete", Got(output, "Building2."));
	}

	[Fact]
	public void TheSpawnerSendsTanksOnceThePlayerIsNear () {
		// 130 frames at speed 10 and 0.02 s move the player 26 along z, to z 26, within 14 of the
		// spawner at z 40.
		string[][] shows = Shows(Play("axis Vertical 1; step 130; axis Vertical 0; show; step 150; show"));
		Assert.Contains("Tank Untagged (0.00, 0.50, 40.00)", shows[0]);
		Assert.Equal(new[] { 1, 2 }, shows.Select(s => Count(s, "Tank ")));
	}

	[Fact]
	public void AnEngagedTankFiresAtThePlayer () {
		string output = Play("axis Vertical 1; step 130; axis Vertical 0; step 60; show; get Shell Rigidbody velocity");
		// Nothing moves by velocity in the stub, so both shells stay where they spawned: 2 ahead
		// of the tank at z 40, towards the player at -z. Their speed is 20.
		Assert.Equal(2, Count(Shows(output)[0], "Shell EnemyProjectile (-0.00, 0.50, 38.00)"));
		Assert.Equal("(-0.00, 0.00, -20.00)", Got(output, "Shell."));
	}

	[Fact]
	public void TheGameStateShowsPanelsAndButtonsLoadLevels () {
		string[][] shows = Shows(Play("step 30; collide Body EnemyProjectile; step 1; show; trigger Body Goal; step 1; show; click Reset; step 1; show;" +
			"click LoadLevelID 3; click LoadNextLevel; axis Vertical 1; step 5; click Restart; show; click Quit; show"));
		Assert.Equal(new[] { "0 GAMEOVER", "0 GAMEWON", "0 PLAYING", "4 PLAYING" }, shows.Select(s => s[0]));
		// Gameover counts 1 and Gamewon 2, so 3 means both panels are showing.
		Assert.Equal(new[] { 1, 3, 0, 0 }, shows.Select(s => Count(s, "Gameover ") + 2 * Count(s, "Gamewon ")));
		Assert.Contains("Player Untagged (0.00, 0.50, 0.00)", shows[3]);
		// The show is never reached: the frame after Escape is released quits, and Run stops
		// reading.
		Assert.Empty(Shows(Play("hold Escape; step 1; release Escape; step 1; show")));
	}

	[Fact]
	public void APowerUpIsPulledToItsTarget () {
		string output = Play("get Power Transform position; get Power LineRenderer enabled; trigger Body Power; get Power LineRenderer enabled;" +
			"get Power GoToPlayer Target");
		// A twentieth of the 8.49 gap from (6, 0.5, -6) to the player.
		Assert.Equal("(5.70, 0.50, -5.70),True,False,None", Got(output, "Power."));
		Transform flight = Find("Flight").transform;
		flight.position = new Vector3(-6f, -101f, -6f);
		flight.GetComponent<Rigidbody>().velocity = Vector3.up;
		More("step 1");
		Assert.Equal("(-6.00, 50.00, -6.00) (0.00, 0.00, 0.00)", flight.position + " " + flight.GetComponent<Rigidbody>().velocity);
	}

	[Fact]
	public void AFallenObjectIsRemoved () {
		Play("trigger Body Weapon; hold Fire1; step 1; release Fire1");
		Find("Bullet").transform.position = new Vector3(0f, -11f, 0f);
		Assert.Equal(0, Count(Shows(More("step 1; show"))[0], "Bullet "));
	}

	[Fact]
	public void EachPlayerSoundPlaysItsClip () {
		string heard = "";
		foreach( string sound in new[] { "Physics", "Hit", "ShieldHit", "Weapon", "Jump", "JumpToFly", "ShieldRecharge", "PowerUp" } )
		{
			Play();
			// Thirty broadcasts per sound make it likely that both clips of a pair are chosen. The
			// output ends in a newline, so the empty string sorts first and puts a space ahead of
			// each group.
			for( int i = 0; i < 30; i++ ) { Find("Player").BroadcastMessage("Play" + sound + "Sound"); }
			heard += string.Join(" ", _output.ToString().Split('\n').Distinct().OrderBy(l => l)) + ",";
		}
		Assert.Equal(" sound Thud1 sound Thud2, sound Hit1 sound Hit2, sound ShieldHit1 sound ShieldHit2, sound Weapon, sound Jump, sound JumpToFly, sound ShieldRecharge, sound PowerUp,", heard);
	}

	[Fact]
	public void PickupsRideOnThePlayerAndTheGoalWins () {
		string output = Play("hold Jump; step 1; collide Body Ground 0.1; get Body PlayerCollisions OnGround; trigger Body Power; trigger Body Flight;" +
			"trigger Body Weapon; trigger Body Shield; step 1; get Power Transform parent; get Flight Transform parent; get Flight BoxCollider enabled;" +
			"get Flight SphereCollider enabled; get Flight MeshRenderer enabled; get Flight Rigidbody velocity; get Player PlayerMovement _hasFlight;" +
			"get Gun PlayerWeapon _isActive; get Shield1 MeshRenderer enabled; collide Body Ground 1; trigger Body Goal; step 1; get Goal Transform parent;" +
			"get Goal Rigidbody velocity; show");
		// The two Rigidbody gets fail with "unknown component", counted below, so twelve gets
		// yield ten values.
		Assert.Equal("True,Body,Body,False,False,False,True,True,True,Body", Got(output, ""));
		Assert.Equal(new[] { "+ FLIGHT", "+ WEAPON", "+ SHIELD" }, Host.Scene.Where(g => g.name == "UpgradeText").Select(g => g.GetComponent<TextMesh>().text));
		string[] lines = output.Split('\n');
		// Five PowerUp sounds, one thud from the second Ground collision, and the two failed gets.
		Assert.Equal(new[] { 5, 1, 2 }, new[] { Count(lines, "sound PowerUp"), Count(lines, "sound Thud"), Count(lines, "unknown component: Rigidbody") });
		Assert.Equal("0 GAMEWON", Shows(output)[0][0]);
	}

	[Fact]
	public void AHitTakesAShieldThenThePartsThenTheGame () {
		string output = Play("trigger Body Shield; trigger Body Flight; trigger Body Weapon; step 1; collide Body EnemyProjectile; step 1;" +
			"get Shield1 MeshRenderer enabled; get Flight Transform parent; show; collide Body EnemyProjectile; step 1;" +
			"get Player PlayerCtrl ShieldPowerUpCount; get Flight Transform parent; get Flight BoxCollider enabled; get Flight SphereCollider enabled;" +
			"get Flight MeshRenderer enabled; get Player PlayerMovement _hasFlight; get Gun PlayerWeapon _isActive; show; collide Body EnemyProjectile; step 30; show; collide Body EnemyProjectile; step 1; show");
		// Nine values, one per successful get, in command order.
		Assert.Equal("False,Body,0,None,True,True,True,False,False", Got(output, ""));
		string[] lines = output.Split('\n');
		Assert.Equal(new[] { 4, 1, 1 }, new[] { Count(lines, "REGISTER HIT"), Count(lines, "sound ShieldHit"), Count(lines, "sound Hit") });
		Assert.All(new[] { "Flight", "Weapon", "Shield" }.Select(Find), g => Assert.True(Vector3.Distance(g.transform.position, PlayerMovement.PlayerPos) > 2.3f && g.GetComponent<Rigidbody>().velocity.magnitude > 0f));
		Assert.Equal(new[] { "0 PLAYING", "0 PLAYING", "0 PLAYING", "0 GAMEOVER" }, Shows(output).Select(s => s[0]));
	}

	[Fact]
	public void ALostShieldComesBackAfterTheRechargeTime () {
		string output = Play("trigger Body Shield; step 1; collide Body EnemyProjectile; step 45; get Player PlayerCtrl ShieldPower; step 10;" +
			"get Player PlayerCtrl ShieldPower; get Shield1 MeshRenderer enabled");
		// The ShieldPower values are 0 after 45 frames (0.9 s) and 1 after 55 frames (1.1 s).
		Assert.Equal("0,1,True", Got(output, ""));
		Assert.Contains("sound ShieldRecharge", output);
	}

	[Fact]
	public void ThePlayerMovesJumpsAndFlies () {
		string output = Play("axis Horizontal 1; step 10; axis Horizontal 0; get Player Transform position; get Player Transform forward; hold Jump;" +
			"step 1; release Jump; get Player Rigidbody velocity; trigger Body Flight; step 1; hold Jump; step 1; get Player PlayerMovement InTransition;" +
			"get Player Rigidbody useGravity; step 40; get Player PlayerMovement InTransition; get Player PlayerMovement Airborn;" +
			"get Player Transform position; step 100; show; collide Body EnemyProjectile; get Player PlayerMovement Airborn; get Player Rigidbody useGravity");
		// One jump gives vertical speed 8. The climb goes 0.5 per frame from 0.5 to 20, which
		// takes 39 frames, so InTransition is false after the 40 steps.
		Assert.Equal("(2.00, 0.50, 0.00),(1.00, 0.00, 0.00),(0.00, 8.00, 0.00),True,False,False,True,(2.00, 20.00, 0.00),False,True", Got(output, ""));
		Assert.Equal(new[] { "sound Jump", "sound PowerUp", "sound JumpToFly" }, output.Split('\n').Where(l => l.StartsWith("sound ") && !l.StartsWith("sound Hit")));
		// The upgrade text stood above the player for two seconds, then went.
		Assert.DoesNotContain("UpgradeText", output);
	}

	[Fact]
	public void TheWeaponFiresOnlyOnceCollected () {
		string output = Play("hold Fire1; step 5; trigger Body Weapon; step 20; get Bullet Transform position; get Bullet Rigidbody velocity;" +
			"collide Body EnemyProjectile; step 20; show");
		Assert.Equal(new[] { 2, 2 }, new[] { Count(output.Split('\n'), "sound Weapon"), Count(Shows(output)[0], "Bullet ") });
		// The bullet stays at its spawn point, one unit ahead of the gun along +z, with speed 40.
		Assert.Equal("(0.00, 0.50, 1.00),(0.00, 0.00, 40.00)", Got(output, ""));
	}

	[Fact]
	public void ABuildingCountsOneProjectileHitPerImpactAndNoneWhileFalling () {
		string output = Play("collide Building1 Ground; collide Building1 PlayerProjectile; collide Building1 PlayerProjectile;" +
			"get Building1 DestroyableBuilding Hitpoints; step 2; collide Building1 EnemyProjectile; step 2; collide Building1 EnemyProjectile; step 2;" +
			"collide Building1 EnemyProjectile; get Building1 DestroyableBuilding Hitpoints");
		// The first value is 2: after the Ground collision, the two projectile hits sent with no
		// frame between them count once. The later hits each come two frames apart.
		Assert.Equal("2,0", Got(output, ""));
	}

	[Fact]
	public void NothingMovesOutsidePlayingNorSpawnsOutOfRange () {
		Play("step 30; collide Body EnemyProjectile");
		Find("Player").transform.position = new Vector3(0f, 0.5f, 30f);
		string[][] shows = Shows(More("step 100; show; click Reset; step 1; show"));
		// At GAMEOVER the camera holds still and the spawner waits, with the player beside it.
		Assert.Equal(new[] { 1, 0 }, new[] { Count(shows[0], "Main Camera Untagged (0.00, 30.00, 0.00)"), Count(shows[0], "Tank ") });
		Assert.Contains("Main Camera Untagged (0.00, 30.00, 30.00)", shows[1]);
		// A fresh play where the player never moves: after 300 frames (6 s), no tank has spawned.
		Assert.Equal(0, Count(Shows(Play("step 300; show"))[0], "Tank "));
	}
}
