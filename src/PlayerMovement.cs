using UnityEngine;

/// <summary>
/// Moves the player with the axes and jumps it. With flight collected, Jump takes off: it climbs to
/// ServiceHeight (InTransition) and then flies (Airborn).
/// </summary>
public class PlayerMovement : MonoBehaviour {

	public static Vector3 PlayerPos;

	public Transform PlayerObj;
	public GameObject UpgradeText;

	public float Speed = 10f;
	public float JumpSpeed = 8f;
	public float ServiceHeight = 20f;
	public float ClimbSpeed = 0.5f;

	public bool Airborn;
	public bool InTransition;

	private bool _hasFlight;
	private Rigidbody _rb;

	// Use this for initialization
	void Start () {
		_rb = this.GetComponent<Rigidbody>();
		PlayerPos = this.transform.position;
	}

	void FixedUpdate () {

		if( GameCtrl.GameState != GameCtrl.GameStates.PLAYING ) { return;  }

		// Climbs ClimbSpeed per step; at ServiceHeight the transition ends and it stays Airborn.
		if( InTransition )
		{
			float y = Mathf.Min(this.transform.position.y + ClimbSpeed, ServiceHeight);
			this.transform.position = new Vector3(this.transform.position.x, y, this.transform.position.z);
			InTransition = y < ServiceHeight;
		}
	}

	// Update is called once per frame
	void Update () {

		if( GameCtrl.GameState != GameCtrl.GameStates.PLAYING ) { return;  }

		Vector3 move = new Vector3(Input.GetAxis("Horizontal"), 0f, Input.GetAxis("Vertical"));

		if( move.magnitude > 0f )
		{
			this.transform.position = this.transform.position + move * Speed * Time.deltaTime;
			// Faces the way it goes.
			this.transform.LookAt(this.transform.position + move);
		}

		if( Input.GetButtonDown("Jump") )
		{
			if( _hasFlight && !Airborn )
			{
				Airborn = true;
				InTransition = true;
				_rb.useGravity = false;
				PlayerCollisions.OnGround = false;
				this.transform.root.BroadcastMessage("PlayJumpToFlySound");
			}
			else if( PlayerCollisions.OnGround )
			{
				_rb.velocity = new Vector3(_rb.velocity.x, JumpSpeed, _rb.velocity.z);
				PlayerCollisions.OnGround = false;
				this.transform.root.BroadcastMessage("PlayJumpSound");
			}
		}

		PlayerPos = this.transform.position;
	}

	/// <summary>
	/// Shows text a little above the player for two seconds.
	/// </summary>
	public void SpawnUpgradeText(string text)
	{
		GameObject go = Instantiate(UpgradeText, this.transform.position + Vector3.up * 2f, Quaternion.identity) as GameObject;
		go.GetComponent<TextMesh>().text = text;
		Destroy( go, 2f );
	}

	public void POWER_Flight()
	{
		_hasFlight = true;
	}

	public void DisableFlying()
	{
		_hasFlight = false;
		Airborn = false;
		InTransition = false;
		_rb.useGravity = true;
	}
}
