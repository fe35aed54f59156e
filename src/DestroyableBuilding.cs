/*
 * Counts projectile hits down from Hitpoints. At zero it spawns ground-level death particles and
 * an optional decal and plays a sound. It then sinks the building each physics step until it is
 * low enough, and finally removes the building while the particles fade out.
 */
using UnityEngine;

public class DestroyableBuilding : MonoBehaviour {

	public GameObject DeathParticles;
	public GameObject DestroyedDecal;
	public bool isSpawningDecal = true;
	public int Hitpoints = 10;
	public float DestroySpeed = 0.02f;
	public float ParticleEmitterScaleAdd = 1f;

	public Color[] DeathColors;

	public bool isBeingDestroyed;

	/// <summary>
	/// Earliest time another hit may count, so hits arriving within 0.025 s of each other count
	/// once.
	/// </summary>
	private float _nextHitCheck;


	private ParticleSystem _ps;

	private AudioSource _as;


	// Use this for initialization
	void Start () {
		_as = this.GetComponent<AudioSource>();
	}
	
	void FixedUpdate () {

		// isBeingDestroyed makes this setup run only once.
		if( Hitpoints <= 0 && !isBeingDestroyed )
		{
			Vector3 particlePos =  new Vector3(this.transform.position.x, 0f, this.transform.position.z);

			GameObject go = Instantiate(DeathParticles, particlePos, this.transform.rotation) as GameObject;

			_ps = go.GetComponent<ParticleSystem>();

			// Flattens the emitter to the building's footprint: a scale of (2, 6, 2) with the
			// default add of 1 gives (3, 1, 3).
			_ps.transform.localScale = new Vector3( this.transform.localScale.x + ParticleEmitterScaleAdd, this.transform.localScale.y  / 6f, this.transform.localScale.z+ ParticleEmitterScaleAdd);

			_ps.startSize = this.transform.localScale.x;

			// Tilts the building randomly by up to 10 degrees about z as it starts to fall.
			this.transform.localEulerAngles = new Vector3( this.transform.localEulerAngles.x, this.transform.localEulerAngles.y, this.transform.localEulerAngles.z + Random.Range(10f, -10f));

			_as.Play();

			if( isSpawningDecal )
			{	//do decal
				// The decal sits 0.02 above y 0, laid flat by the 90 degree x rotation, and keeps
				// the building's yaw.
				Vector3 decalPos =  new Vector3(this.transform.position.x, 0.02f, this.transform.position.z);
				GameObject decal = Instantiate(DestroyedDecal, decalPos, Quaternion.identity) as GameObject;
				decal.transform.localScale = new Vector3(this.transform.localScale.x,this.transform.localScale.x,this.transform.localScale.x);
				decal.transform.rotation = this.transform.rotation;
				decal.transform.eulerAngles = new Vector3(90, this.transform.eulerAngles.y, this.transform.eulerAngles.z);		
			}

			isBeingDestroyed = true;
		}

		if( isBeingDestroyed )
		{
			this.transform.position = new Vector3(this.transform.position.x, this.transform.position.y - DestroySpeed, this.transform.position.z);

			// The sinking ends once the position drops below minus half the y scale minus 0.5. A y
			// scale of 4 ends below -2.5, reached at 0.02 per step.
			if( this.transform.position.y < -this.transform.localScale.y / 2f - 0.5f )
			{
				DestructionComplete();
			}
		}

	}

	/// <summary>
	/// Stops emitting but leaves the existing particles for 10 s before removing the emitter.
	/// Relies on _ps having been set during the destruction setup.
	/// </summary>
	private void DestructionComplete()
	{
		_ps.enableEmission = false;
		_ps.gravityModifier = 0;

		Destroy( _ps.gameObject, 10f );
		Destroy( this.gameObject );
	}

	void OnCollisionEnter(Collision hit)
	{
		if( isBeingDestroyed ) { return; }

		if( hit.gameObject.tag == "PlayerProjectile" || hit.gameObject.tag == "EnemyProjectile" )
		{
			if( Time.time > _nextHitCheck )
			{
				Hitpoints--;
				// Reaches any HitFlash on this object or its children.
				this.gameObject.BroadcastMessage("TriggerHitFlash");
				_nextHitCheck = Time.time + 0.025f;
			}

		}



	}
}
