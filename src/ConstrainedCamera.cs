/*
 * Follows the target after each frame's updates, keeping the followed point inside the min–max box
 * on every axis.
 */
using UnityEngine;

public class ConstrainedCamera : MonoBehaviour {
	public Transform target;
	
	public Vector3 offset;
	
	public Vector3 min;
	
	public Vector3 max;
	
	public float smoothing = 5;
	
	void LateUpdate () {
		var targetPos = target.position + offset;
		
		targetPos.x = Mathf.Clamp(targetPos.x, min.x, max.x);
		targetPos.y = Mathf.Clamp(targetPos.y, min.y, max.y);
		targetPos.z = Mathf.Clamp(targetPos.z, min.z, max.z);
		
		// The step is smoothing times frame time, e.g. 5 × 0.02 s moves a tenth of the remaining
		// gap.
		transform.position = Vector3.Lerp(transform.position, targetPos, smoothing * Time.deltaTime);
	}
}
