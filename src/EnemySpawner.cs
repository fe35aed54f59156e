/*
 * While the game is PLAYING and Active is set, spawns Enemy at the spawner every SpawnRate seconds
 * and copies EnemyEngaged onto its TankBehaviour. With CheckDistancetoPlayer, Active turns on the
 * first time the player comes within MinDistance, and it is never cleared here.
 */
using UnityEngine;

public class EnemySpawner : MonoBehaviour {

	public GameObject Enemy;

	public bool EnemyEngaged;

	public bool CheckDistancetoPlayer;

	public float MinDistance = 15f;

	public bool Active;


	public float SpawnRate = 3f;

	private float _nextSpawn;


	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

		if( GameCtrl.GameState != GameCtrl.GameStates.PLAYING ) { return;  }


		if( CheckDistancetoPlayer )
		{
			if( !Active )
			{
				float dist = Vector3.Distance(this.transform.position, PlayerMovement.PlayerPos);

				if( dist < MinDistance )
				{
					Active = true;
				}
			}
		}


		// _nextSpawn only moves forward on a spawn, so an inactive spawner fires at once when it
		// becomes active.
		if( Time.time > _nextSpawn )
		{
			if( Active )
			{
				GameObject go = Instantiate(Enemy, this.transform.position, Quaternion.identity) as GameObject;
				go.GetComponent<TankBehaviour>().isEngaged = EnemyEngaged;
				_nextSpawn = Time.time + SpawnRate;
			}
		}
	
	}
}
