/*
 * Follows the player's x and z each frame while the game is PLAYING, and picks the height from the
 * player's flight state.
 */
using UnityEngine;

public class CameraController : MonoBehaviour {
	
	public Transform Player;

	private PlayerMovement _pm;

	private float startY;

	// Use this for initialization
	void Start () {
		_pm = Player.root.GetComponent<PlayerMovement>();
		startY = this.transform.position.y;
	}
	
	// Update is called once per frame
	void Update () {
		
		if( GameCtrl.GameState != GameCtrl.GameStates.PLAYING ) { return;  }

		float yPos = startY;



		// Order matters here: InTransition is checked last, so it overrides the Airborn
		// ServiceHeight, which in turn overrides the starting height.
		if( _pm.Airborn )
		{
			yPos = _pm.ServiceHeight;
		}

		if( _pm.InTransition )
		{
			yPos = Player.position.y;
		}

		this.transform.position = new Vector3(Player.position.x, yPos, Player.position.z);


	
	}

}
