/*
 * Pooled path tile holding a cube and a gem; Move sinks it and then hides it, and SetActive keeps
 * isEnabled matching the GameObject's active state.
 */
using UnityEngine;

public class Block : MonoBehaviour
{
	
	public bool isMoving;	
	
	public Transform cube;
	public Transform gemStone;
	
	public bool isEnabled = true;
	
	private void Start()
	{
		
	}
	
	public void Move()
	{
		isMoving = true;
		// Targets five units below the y at call time: from y 0 it reaches y -5 after one second,
		// then OnMoveComplete clears isMoving.
		LeanTween.moveY(gameObject, transform.position.y - 5, 1).setOnComplete(() =>
		{
			OnMoveComplete();
		});
	}
	
	private void OnMoveComplete()
	{
		isMoving = false;
		SetActive(false);
	}
	
	public void SetActive(bool active)
	{
		isEnabled = active;
		gameObject.SetActive(active);
	}
	
	public void SetGemRenderersEnabled(bool enabled)
	{
		var gemRenderGO = gemStone.FindChild("Renderer").gameObject;
		
		gemRenderGO.renderer.enabled = enabled;
		gemStone.GetComponentInChildren<SpriteRenderer>().enabled = enabled;
		
		if (enabled)
		{
			LeanTween.rotateAroundLocal(gemRenderGO, Vector3.up, 360, 2).setLoopClamp();
		}
		else
		{
			LeanTween.cancel(gemRenderGO);
		}
	}
}
