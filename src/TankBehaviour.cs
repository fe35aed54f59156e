using UnityEngine;

/// <summary>
/// While engaged, faces the player and fires Projectile at it once per FireRate seconds. Not
/// engaged, it stands idle.
/// </summary>
public class TankBehaviour : MonoBehaviour {

	public bool isEngaged;
	public GameObject Projectile;
	public float FireRate = 1f;
	public float ProjectileSpeed = 20f;

	private float _nextFire;

	// Update is called once per frame
	void Update () {

		if( GameCtrl.GameState != GameCtrl.GameStates.PLAYING ) { return;  }

		if( !isEngaged ) { return; }

		this.transform.LookAt(PlayerMovement.PlayerPos);

		if( Time.time > _nextFire )
		{
			GameObject go = Instantiate(Projectile, this.transform.position + this.transform.forward * 2f, this.transform.rotation) as GameObject;
			go.GetComponent<Rigidbody>().velocity = this.transform.forward * ProjectileSpeed;
			_nextFire = Time.time + FireRate;
		}
	}
}
