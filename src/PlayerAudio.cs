/*
 * Plays the player's sound effects on four sources grouped by kind: _as1 for landings and jumps,
 * _as2 for the weapon, _as3 for hits and shields, and _as4 for power-ups. The methods are called
 * by name through BroadcastMessage from the collision and control scripts.
 */
using UnityEngine;

public class PlayerAudio : MonoBehaviour {

	public AudioSource _as1;
	public AudioSource _as2;
	public AudioSource _as3;
	public AudioSource _as4;

	public AudioClip[] PhysicsS;
	public AudioClip[] HitsS;
	public AudioClip[] ShieldHitsS;

	public AudioClip Boost;
	public AudioClip ShieldRecharge;
	public AudioClip Weapon;
	public AudioClip Jump;
	public AudioClip JumpToFly;
	public AudioClip PowerUp;


	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}


	public void PlayPhysicsSound()
	{
		// Random.Range with ints excludes the upper bound, so any index of a non-empty array can
		// be picked.
		_as1.PlayOneShot(PhysicsS[Random.Range(0, PhysicsS.Length)]);
		// Varies the pitch between 0.9 and 1.1 on the source shared with the jump sounds, so those
		// are affected too.
		_as1.pitch = Random.Range(0.9f, 1.1f);
	}

	public void PlayWeaponSound()
	{
		_as2.PlayOneShot(Weapon);
	}

	public void PlayPowerUpSound()
	{
		_as4.PlayOneShot(PowerUp);
	}

	public void PlayJumpSound()
	{
		_as1.PlayOneShot(Jump);
	}

	public void PlayJumpToFlySound()
	{
		_as1.PlayOneShot(JumpToFly);
	}

	public void PlayShieldHitSound()
	{
		// Same random pick and pitch spread as the physics sounds, on the source shared with hits
		// and recharge.
		_as3.PlayOneShot(ShieldHitsS[Random.Range(0, ShieldHitsS.Length)]);
		_as3.pitch = Random.Range(0.9f, 1.1f);
	}

	public void PlayShieldRechargeSound()
	{
		_as3.PlayOneShot(ShieldRecharge);
	}

	public void PlayHitSound()
	{
		_as3.PlayOneShot(HitsS[Random.Range(0, HitsS.Length)]);
	}
}
