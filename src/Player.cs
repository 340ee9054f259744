/*
 * Drives the ball while the round is Playing: FixedUpdate sets a constant velocity along +z or +x,
 * ChangeDirection toggles between them and turns the ball 90 degrees, and Update raycasts 100
 * units down each frame. With nothing below, it reports game over and lets the ball drop. A gem
 * trigger credits a diamond.
 */
using UnityEngine;

public class Player : MonoBehaviour {
	
	public float speed = 3;
	
	private bool ballDirectionIsLeft = true;
	
	private float capsuleRadius = 1f;
	
	private GameController gameController;
	private RaycastHit hit;	

	private void Start()
	{
		gameController = FindObjectOfType<GameController>();
		// Gravity stays off so the ball moves flat until it leaves the path.
		rigidbody.useGravity = false;
		
		Debug.Log(renderer.bounds.size.x);
		Debug.Log(renderer.bounds.size.y);
		Debug.Log(renderer.bounds.size.z);
	}	
	
	private void Update()
	{
		if (!gameController.isPlaying()) return;
		
		CheckPosition();
	}
	
	private void FixedUpdate () 
	{
		
		if (!gameController.isPlaying()) return;
		
		if (ballDirectionIsLeft)
			rigidbody.velocity = new Vector3(0, 0, speed);
		else
			rigidbody.velocity = new Vector3(speed, 0, 0);
		
	}
	
	private void CheckPosition()
	{		
		if (!Physics.Raycast(transform.position, Vector3.down, out hit, 100f))
		{	
			// OnGameOver leaves Playing, so Update stops checking and this runs once per fall.
			gameController.OnGameOver();
			rigidbody.useGravity = true;
			
			rigidbody.AddForceAtPosition(Vector3.down.normalized * 100, transform.position);
			
			Debug.Log("Game Over");
		}
	}
	
	public void ChangeDirection()
	{
		if (!gameController.isPlaying()) return;	
		
		ballDirectionIsLeft = !ballDirectionIsLeft;
		
		if (ballDirectionIsLeft)
			transform.rotation = Quaternion.Euler(0, 0, 0);
		else
			transform.rotation = Quaternion.Euler(0, 90, 0);
	}
	
	void OnTriggerEnter(Collider other)
	{
		if (other.tag == "Gem")
		{
			other.GetComponentInParent<Block>().SetGemRenderersEnabled(false);
			other.GetComponentInChildren<ParticleSystem>().Play();			
			var appearText = other.GetComponentInChildren<UnityEngine.UI.Text>();
			appearText.enabled = true;			
			// The pickup text rises to y 2 over one second while fading out from 0.5 s to 1 s,
			// then is disabled.
			LeanTween.moveY(appearText.rectTransform, 2, 1).setEase(LeanTweenType.easeOutSine);
			LeanTween.alphaText(appearText.rectTransform, 0, 0.5f).setDelay(0.5f).setOnComplete(() =>
			                                                                                    {
				appearText.enabled = false;
			});
			
			gameController.AddDiamond();
		}
	}
}
