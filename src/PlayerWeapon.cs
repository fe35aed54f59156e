using UnityEngine;

/// <summary>
/// Fires Projectile ahead while Fire1 is held, at most once per FireRate seconds, once the weapon
/// power-up is collected.
/// </summary>
public class PlayerWeapon : MonoBehaviour {

	public GameObject Projectile;
	public float FireRate = 0.2f;
	public float ProjectileSpeed = 40f;

	private bool _isActive;
	private float _nextFire;

	// Update is called once per frame
	void Update () {

		if( GameCtrl.GameState != GameCtrl.GameStates.PLAYING ) { return;  }

		if( _isActive && Input.GetButton("Fire1") && Time.time > _nextFire )
		{
			GameObject go = Instantiate(Projectile, this.transform.position + this.transform.forward, this.transform.rotation) as GameObject;
			go.GetComponent<Rigidbody>().velocity = this.transform.forward * ProjectileSpeed;
			_nextFire = Time.time + FireRate;
			this.transform.root.BroadcastMessage("PlayWeaponSound");
		}
	}

	public void POWER_Weapon()
	{
		_isActive = true;
	}

	public void DisableWeapon()
	{
		_isActive = false;
	}
}
