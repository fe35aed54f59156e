/*
 * Handles collisions on a player part: ground contact with a landing sound, enemy projectiles
 * forwarded to PlayerCtrl, and trigger pickups. Pickups are disabled and registered with
 * PlayerCtrl so a later hit can drop them again. They are then parented to PlayerObj and grant
 * their effect.
 */
using UnityEngine;

public class PlayerCollisions : MonoBehaviour {

	/// <summary>
	/// Static flag set to true here on ground contact; this class never clears it.
	/// </summary>
	public static bool OnGround = true;

	private PlayerMovement _pm;
	private PlayerWeapon _pw;
	private PlayerCtrl _pctrl;


	// Use this for initialization
	void Start () {
	
		_pm = this.transform.root.GetComponentInChildren<PlayerMovement>();
		_pw = this.transform.root.GetComponentInChildren<PlayerWeapon>();
		_pctrl = this.transform.root.GetComponentInChildren<PlayerCtrl>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnCollisionEnter(Collision hit)
	{
		if(  hit.gameObject.tag == "Ground" ) 
		{ 
			// Only impacts with a relative speed above 0.2 make a sound, so resting contact stays
			// quiet.
			if( hit.relativeVelocity.magnitude > 0.2f )
			{
				this.transform.root.BroadcastMessage("PlayPhysicsSound");
			}

			OnGround = true; 
		}

		if( hit.gameObject.tag == "EnemyProjectile" ) 
		{
			Destroy( hit.gameObject );
			_pctrl.RegisterHit();
		}
	}

	void OnTriggerEnter(Collider hit)
	{
		// Touching the final object removes its physics, attaches it to the player and sets the
		// game to won.
		if( hit.gameObject.tag == "FINAL_OBJECT" )
		{
			Destroy( hit.GetComponent<Rigidbody>() );
			this.transform.root.BroadcastMessage("PlayPowerUpSound");
			hit.transform.parent = _pm.PlayerObj;
			hit.transform.localPosition = Vector3.zero;
			GameCtrl.GameState = GameCtrl.GameStates.GAMEWON;
		}

		if( hit.gameObject.tag == "POWER_FLIGHT"
		   || hit.gameObject.tag == "POWER_WEAPON"
		   || hit.gameObject.tag == "POWER_SHIELD" 
		   || hit.gameObject.tag == "POWER_POWER" )
		{
			
			// Turns the colliders off so the carried item no longer collides or triggers.
			foreach( BoxCollider bc in hit.gameObject.GetComponentsInChildren<BoxCollider>() )
			{
				bc.enabled = false;
			}
			
			foreach( SphereCollider sc in hit.gameObject.GetComponentsInChildren<SphereCollider>() )
			{
				sc.enabled = false;
			}
			
			hit.GetComponent<MeshRenderer>().enabled = false;
			
			// Registered before reparenting so PlayerCtrl can later scatter it.
			_pctrl.RegisterComponent(hit.gameObject);
			
			Destroy( hit.GetComponent<Rigidbody>() );
			hit.transform.parent = _pm.PlayerObj;
			hit.transform.localPosition = Vector3.zero;
			
			hit.GetComponent<GoToPlayer>().TurnOff();
			
			this.transform.root.BroadcastMessage("PlayPowerUpSound");
			
		}


		// POWER_POWER gets only the shared attach step above; the other three tags also add
		// upgrade text and an effect.
		if(  hit.gameObject.tag == "POWER_FLIGHT" )
		{
			_pm.SpawnUpgradeText("+ FLIGHT");
			_pm.POWER_Flight();
		}


		if( hit.gameObject.tag == "POWER_WEAPON" )
		{
			_pm.SpawnUpgradeText("+ WEAPON");
			_pw.POWER_Weapon();
		}
		

		if( hit.gameObject.tag == "POWER_SHIELD" )
		{
			_pm.SpawnUpgradeText("+ SHIELD");
			_pctrl.ActivateShield();
		}
	}

}
