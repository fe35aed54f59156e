using UnityEngine;

public class KillOnY : MonoBehaviour {

	public float KillY = -10f;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Removes any object that falls below KillY, which defaults to -10.
		if( this.transform.position.y < KillY )
		{
			Destroy( this.gameObject );
		}
	}
}
