/*
 * Tracks the player's shields and attached pickups and decides what a hit costs. A hit first
 * spends a shield. With no shields, it strips every attached pickup and disables flying and the
 * weapon. A hit with nothing attached ends the game. Spent shields recharge one at a time, up to
 * the number of shield pickups held.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerCtrl : MonoBehaviour {

	/// <summary>
	/// Number of shields currently up. ShieldPowerUpCount is the cap, and Shields needs at least
	/// that many entries.
	/// </summary>
	public int ShieldPower;
	public int ShieldPowerUpCount;
	public float ShieldRechargeTime = 1f;

	public MeshRenderer[] Shields;

	private float _lastHitTime;
	private float _nextShieldRecharge;

	private PlayerMovement _pm;
	private PlayerWeapon _pw;

	private List<GameObject> AttachedComponents = new List<GameObject>();

	// Use this for initialization
	void Start () {

		_pm = this.GetComponent<PlayerMovement>();
		_pw = this.GetComponentInChildren<PlayerWeapon>();

	}
	
	// Update is called once per frame
	void Update () {
	
		if( ShieldPower < ShieldPowerUpCount )
		{
			if( Time.time > _nextShieldRecharge )
			{
				ShieldPower++;
				// Shield n uses renderer n-1, so shields fill from index 0.
				Shields[ShieldPower-1].enabled = true;
				_nextShieldRecharge = Time.time + ShieldRechargeTime;
				this.transform.root.BroadcastMessage("PlayShieldRechargeSound");
			}
		}
	}

	public void RegisterComponent(GameObject component)
	{
		AttachedComponents.Add(component);
	}



	public void RegisterHit()
	{
		Debug.Log("REGISTER HIT IN PlayerCtlr. Time: " + Time.time);

		if( ShieldPower > 0 )
		{
			DeactivateShield();
		}
		else
		{
			if( AttachedComponents.Count > 0 )
			{
				_lastHitTime = Time.time;
				ResetShields();
				DetachComponents();
				_pm.DisableFlying();
				_pw.DisableWeapon();
				this.transform.root.BroadcastMessage("PlayHitSound");
				//lose components
			}
			else
			{
				// Grace period after losing components. If they were lost at t 10, a hit at 10.3
				// is ignored and one at 10.6 ends the game.
				if( Time.time > _lastHitTime + 0.5f )
				{
					GameCtrl.GameState = GameCtrl.GameStates.GAMEOVER;
				}
			}
		}

	}

	public void ActivateShield()
	{
		ShieldPower++;
		ShieldPowerUpCount++;
		Shields[ShieldPower-1].enabled = true;
	}

	public void DeactivateShield()
	{
		ShieldPower--;
		Shields[ShieldPower].enabled = false;
		// Delays the recharge so a spent shield does not return at once.
		_nextShieldRecharge = Time.time + ShieldRechargeTime;
		this.transform.root.BroadcastMessage("PlayShieldHitSound");
	}

	/// <summary>
	/// Turns off every shield and zeroes the count and cap, so recharge stops until a new shield
	/// pickup.
	/// </summary>
	private void ResetShields()
	{
		foreach( MeshRenderer mr in Shields )
		{
			mr.enabled = false;
			ShieldPower = 0;
			ShieldPowerUpCount = 0;
		}
	}

	private void DetachComponents()
	{
		foreach( GameObject go in AttachedComponents )
		{
			// Skips entries whose object has been destroyed.
			if( go == null ){ continue; }
			go.transform.position = GetNewPos();
			go.transform.parent = null;

			foreach( BoxCollider bc in go.GetComponentsInChildren<BoxCollider>() )
			{
				bc.enabled = true;
			}
			
			foreach( SphereCollider sc in go.GetComponentsInChildren<SphereCollider>() )
			{
				sc.enabled = true;
			}
			
			go.GetComponent<MeshRenderer>().enabled = true;

			// Restores physics and flings the item away from the player, with force 70 and radius
			// 20.
			Rigidbody rb = go.AddComponent<Rigidbody>();
			if( rb != null )
			{
				rb.AddExplosionForce(70f, PlayerMovement.PlayerPos, 20f);
				rb.drag = 0.5f;
			}

		}

		// Emptied so that a later hit with no shields ends the game.
		AttachedComponents.Clear();
	}

	/// <summary>
	/// Tries up to 100 random spots within ±3 of the player on x and z, 1 unit higher, and returns
	/// the first one more than 2.3 away. With the height offset, that means about 2.07
	/// horizontally. If none qualifies, it returns the last try.
	/// </summary>
	public Vector3 GetNewPos()
	{
		float destroySphereRadius = 3f;

		Vector3 retPos = new Vector3(PlayerMovement.PlayerPos.x + Random.Range(destroySphereRadius, -destroySphereRadius), PlayerMovement.PlayerPos.y+ 1f, PlayerMovement.PlayerPos.z+ Random.Range(destroySphereRadius, -destroySphereRadius));
		
		for( int i = 0; i < 100; i++ )
		{			
			retPos = new Vector3(PlayerMovement.PlayerPos.x + Random.Range(destroySphereRadius, -destroySphereRadius), PlayerMovement.PlayerPos.y+ 1f, PlayerMovement.PlayerPos.z+ Random.Range(destroySphereRadius, -destroySphereRadius));

			float dist = Vector3.Distance(retPos, PlayerMovement.PlayerPos);
			
			if( dist > 2.3f )
			{
				return retPos;
			}
		}

		return retPos;
	}
}
