/*
 * Swaps the mesh to HitMat for 0.1 s when TriggerHitFlash is received, for example through
 * BroadcastMessage; Update then restores the material captured in Start.
 */
using UnityEngine;

public class HitFlash : MonoBehaviour {

	public Material HitMat;
	
	private bool isActive;
	private Material _origMat;
	private float _resetTime;
	private MeshRenderer ren;
	
	// Use this for initialization
	void Start () {
		ren = this.GetComponent<MeshRenderer>();
		_origMat = ren.material;
	}
	
	// Update is called once per frame
	void Update () {
		if( isActive && Time.time > _resetTime ) 
		{
			ren.material = _origMat;
			isActive = false;
		}
	}
	
	void TriggerHitFlash()
	{
		ren.material = HitMat;
		_resetTime = Time.time + 0.1f;
		isActive = true;
	}
}
