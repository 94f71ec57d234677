using UnityEngine;

/// <summary>
/// Places the player on a grid from its xUid column and zUid row at Start and keeps that spot as
/// basePos.
/// </summary>
public class homeposUnit : MonoBehaviour {
		public float xUid = 1f;
		public float zUid = 1f;
		public Vector3 basePos = Vector3.one;
		float zStart = -40f;
		float xStart = -28f;
		float zEvery = 17f;
		float xEvery = 14f;
		
		// Use this for initialization
		void Start () {
				// xUid 1, zUid 1 gives (-28, 0, -40); each column adds 14 and each row 17.
				transform.localPosition = new Vector3((xUid-1)*xEvery+xStart,0,(zUid-1)*zEvery+zStart);
				basePos = transform.localPosition;
				// The name shows the grid cell.
				gameObject.name = "player"+xUid+"_"+zUid;
		}
		
		// Update is called once per frame
		void Update () {
				
		}
}
