using UnityEngine;

public class BillboardObj : MonoBehaviour
{
	public Transform _trCamera;
	
	// Use this for initialization
	void Start ()
	{
		// Falls back to the object tagged ClubMainCamera only when none is assigned.
		if(_trCamera == null)
		{
			GameObject cameraObj = GameObject.FindGameObjectWithTag("ClubMainCamera");
			if(cameraObj != null)
			_trCamera = cameraObj.transform;
		}
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		// With no camera found, the object keeps its rotation.
		if(!_trCamera)
		{
			return;
		}
		
		// Copying the camera's rotation keeps the object parallel to the view plane.
		transform.rotation = _trCamera.rotation;
	}
}
