/*
 * Keeps the camera trailing its target: Start stores the starting pose and the camera-to-target
 * height gap, so target must be set first, as GameController's Awake does; while canFollow is on,
 * Update eases toward a point centred on the target; Reset restores the stored pose.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour 
{
	
	public Transform target;
	
	public bool canFollow;
	
	private Vector3 startPosition;
	private Quaternion startRotation;
	
	private float deltaY;
	
	public float smoothHeight = 10.0f;
	
	private void Start () 
	{
		startPosition = transform.position;
		startRotation = transform.rotation;
		deltaY = transform.position.y - target.position.y;
	}
	
	private void Update () 
	{
		if(!target || !canFollow)
		{
			return;
		}
		
		var tgtPos = getViewportPoint(target.position);

		// Keeps the target's viewport height and depth but moves x to the screen centre.
		var desiredPoint = getWorldPoint(new Vector3(0.5f, tgtPos.y, tgtPos.z));

		desiredPoint.y += deltaY;

		transform.position = Vector3.Lerp(transform.position, desiredPoint, Time.deltaTime * smoothHeight);
	}
	
	public void Reset()
	{
		transform.position = startPosition;
		transform.rotation = startRotation;
	}
	
	private float getTargetPosition()
	{
		return Mathf.Sqrt (Mathf.Pow (target.position.x, 2) + Mathf.Pow (target.position.z, 2)); 
	}
	
	private Vector3 getViewportPoint(Vector3 worldPoint)
	{
		return camera.WorldToViewportPoint(worldPoint);
	}
	
	private Vector3 getWorldPoint(Vector3 vpPoint)
	{
		return camera.ViewportToWorldPoint(vpPoint);
	}
}
