/*
 * While the left mouse button is held, casts a ray from the camera on this object through the
 * cursor and, at most once per SpawnRate seconds, spawns AssetToSpawn above the hit point with a
 * random rotation and scale.
 */
using UnityEngine;

public class AssetSpawner : MonoBehaviour {

	public GameObject AssetToSpawn;

	private float _nextSpawn;
	private Camera _cam;

	public float RescaleRangeMin = 1f;
	public float RescaleRangeMax = 2.5f;
	public float SpawnRate = 0.5f;
	public float SpawnRange = 3f;
	public float SpawnHeight = 5f;



	// Use this for initialization
	void Start () {
		_cam = this.GetComponent<Camera>();
	}
	
	// Update is called once per frame
	void Update () {
		if( Input.GetMouseButton(0) )
		{
			Ray cursorRay = _cam.ScreenPointToRay(Input.mousePosition);

			RaycastHit hitInfo;

			if( Physics.Raycast(cursorRay, out hitInfo, 2000)  )
			{
				Debug.DrawLine(cursorRay.origin, hitInfo.point);
				if( Time.time > _nextSpawn )
				{
					// Each horizontal axis gets an offset within ±SpawnRange, and the height is
					// raised by SpawnHeight. With the defaults, a hit at (0, 0, 0) spawns within x
					// and z of -3 to 3, at y 5.
					Vector3 spawnPos = new Vector3(hitInfo.point.x + Random.Range(SpawnRange, -SpawnRange), hitInfo.point.y + SpawnHeight, hitInfo.point.z + Random.Range(SpawnRange, -SpawnRange));
										GameObject go = Instantiate(AssetToSpawn, spawnPos, Random.rotation) as GameObject;
										go.transform.localScale *= Random.Range(RescaleRangeMin, RescaleRangeMax);
					_nextSpawn = Time.time + SpawnRate;
				}
			}


		}
	
	}
}
