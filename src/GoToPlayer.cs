/*
 * Pulls this object toward Target each physics step and draws a line between them. Lifts the
 * object back up if it falls far.
 */
using UnityEngine;

public class GoToPlayer : MonoBehaviour {

	public string UpgradeText = "+ ";
	
	public Transform Target;
	
	private LineRenderer lr;
	
	// Use this for initialization
	void Start () {
		lr = this.GetComponent<LineRenderer>();
	}
	
	void FixedUpdate () {
	   	
		if( Target != null )
		{
			this.transform.LookAt(Target.position);
			
			float dist = Vector3.Distance(this.transform.position, Target.position);
			
			// Moves one twentieth of the remaining distance each step: at 10 units away it moves
			// 0.5, so the approach slows near Target.
			this.transform.Translate(Vector3.forward * dist / 20f);
			
			lr.enabled = true;
			lr.SetPosition(0, this.transform.position);
			lr.SetPosition(1, Target.position);
		}

		// Below y -100, stops the body and puts it back at y 50 above the same x and z.
		if( this.transform.position.y < -100 )
		{
			this.GetComponent<Rigidbody>().velocity = Vector3.zero;
			this.transform.position = new Vector3(this.transform.position.x,50f,this.transform.position.z);
		}



	}

	public void TurnOff()
	{
		Target = null;
		lr.enabled = false;
	}
}
