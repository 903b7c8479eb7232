using UnityEngine;
using System.Collections;

public class BirdHandler : MonoBehaviour
{
	// Empirical values for 11.01.13
	public float baseSpeed = 0.75f;
	public float speedRandom = 0.2f;
	public float catchSpeedUp = 2f;
	public float baseWeight = 5f;
	public float maxY = 5.2f;
	public float minY = 0.8f;
	public float floorPosY = 0.082f;
	public float positionCheckIntervall = 0.2f;
	public bool usePinguSpeedRef;

	public bool autoRepositionDefault = true;			// For development setup
	
	[HideInInspector] public float speed;				// current speed
	[HideInInspector] public GameController gameCtrl;
	
	[HideInInspector] public PinguHandler catchedPinguCtrl;
	private BirdCatchedHandler birdCatchedCtrl;
	private exSpriteAnimation spriteAnim;
	private Vector3 boundingBox;
	private bool _autoReposition;
	private Vector3 tmpVec3;
	private float tmpFloat;
	private bool isFlying;
	
	/// <summary>
	/// Values are indices into spriteAnim.animations, so that list's order must match; Fly shares
	/// index 0 with Default.
	/// </summary>
	public enum animTag {
		Default = 0,
		Fly = 0,
		Catch = 1,
		Glide = 2,
		Flap = 3,
		CargoRelease = 4
	}


	private void Start()
	{
		gameCtrl = GameController.instance;
		spriteAnim = GetComponent<exSpriteAnimation>();
		autoReposition = autoRepositionDefault;
		boundingBox = renderer.bounds.size;
		Reset();
	}
	
	private void FixedUpdate()
	{
		// Move along
		if (isFlying) {
		    transform.Translate (Vector3.right * Time.deltaTime * speed);
		}
	}
	
	public bool autoReposition
	{
		get {
			return _autoReposition;
		}
		set {
			// Starts the checker only on a false-to-true change, so at most one loop runs; setting
			// false ends the loop at its next pass.
			if (value && !_autoReposition)	{
				_autoReposition = true;
				StartCoroutine(PositionChecker());
			}
			_autoReposition = value;
		}
	}
	
	/// <summary>
	/// Repositions the bird on the screen, selects a random position above the players head and sets its speed according to it
	/// </summary>
	public void Reposition()
	{
		transform.rotation = Quaternion.identity;
		tmpVec3 = transform.position;
		// Horizontal offset between one bounding-box width and half the camera width plus that
		// width.
		tmpFloat = Random.value * gameCtrl.camViewWidth/2f + boundingBox.x;
		if (this.usePinguSpeedRef) {
		    speed = Mathf.Clamp(gameCtrl.pinguCtrl.speed + speedRandom*Random.value, 1f, 20f);
    		tmpVec3.y = Mathf.Clamp(Random.Range(gameCtrl.camBottomEdge, gameCtrl.camTopEdge), minY, maxY);
	    } else {
	        // Random height on y-axis
		    tmpVec3.y = Random.Range(minY, maxY);
		    speed = baseSpeed + speedRandom * (Random.value - 0.5f);
	    }
	    // Birds no faster than the penguin spawn at the left edge, and faster ones at the right
	    // edge.
	    if (speed <= gameCtrl.pinguCtrl.speed) {
	        tmpVec3.x = gameCtrl.camLeftEdge + tmpFloat;
	    }
	    else {
	        tmpVec3.x = gameCtrl.camRightEdge - tmpFloat;
	    }
	    // give them a bit of slack
		tmpVec3.z = gameCtrl.worldZPos + (Random.value - 0.5f) * 0.05f;
		transform.position = tmpVec3;

		isFlying = true;
	}
	
	/// <summary>
	/// Resets the bird and repositions it on the screen, choosing randomly a speed value
	/// </summary>
	public void Reset()
	{
		this.PlayAnimationClip(animTag.Default); // same as >opening wings>
		this.Reposition();
		if (birdCatchedCtrl) {
			birdCatchedCtrl.CleanUpAndRemove();
			birdCatchedCtrl = null;
		}
	}
	
	public void PlayAnimationClip(int idx)
	{
		spriteAnim.Play(spriteAnim.animations[idx].name);
	}
	
	public void PlayAnimationClip(animTag tag)
	{
		spriteAnim.Play(spriteAnim.animations[(int)tag].name);
	}
	
	public void OnAnimClipCompleted(int nextClip)
	{
		this.PlayAnimationClip(nextClip);
	}

    public void OnCargoReleased()
    {
        PlayAnimationClip(animTag.CargoRelease);
        if (!rigidbody) {
            gameObject.AddComponent<Rigidbody>();
        }
        // Replaces any existing force so the net upward pull is exactly 0.1 times gravity.
        Destroy(GetComponent<ConstantForce>());
        ConstantForce lift = gameObject.AddComponent<ConstantForce>();
        lift.force = -Physics.gravity * 1.1f;
        rigidbody.AddForce(Vector3.up * 1.5f, ForceMode.Impulse);
        speed *= catchSpeedUp;
    }
	
	/// <summary>
	/// 'Bird: catch the Penguin!' - attaches the penguin to this bird and adds a BirdCatchedHandler component to this object.
	/// That component encapsulates the script for catched penguins as one object. It calculates its
	/// own physics based on its speed.
	/// </summary>
	/// <returns>
	/// True if the penguin was caught.
	/// </returns>
	/// <param name='pingu'>
	/// Pingu.
	/// </param>
	public bool DoCatchPingu(PinguHandler pingu)
	{
		if (pingu != null) {
			autoReposition = false;
			catchedPinguCtrl = pingu;
			PlayAnimationClip(animTag.Catch);
			pingu.transform.position = transform.position + new Vector3(0f, -0.06f, -0.01f);
			pingu.transform.rotation = transform.rotation;
			pingu.transform.parent = transform;
			this.birdCatchedCtrl = gameObject.AddComponent<BirdCatchedHandler>();
			this.birdCatchedCtrl.weight = this.baseWeight;
			this.birdCatchedCtrl.rigidbody.mass = this.baseWeight;
			// tmpVec3 still holds the last position computed by Reposition, so the impulse is 3
			// times that vector.
			this.birdCatchedCtrl.rigidbody.AddForce(this.tmpVec3 * 3f, ForceMode.Impulse);
			gameCtrl.controlledBird = birdCatchedCtrl;
			// Each catch multiplies speed, so repeated catches compound it.
			speed *= catchSpeedUp;
			return true;
		}
		return false;
	}
		
	
	private IEnumerator DelayedReposition(float delay)
	{
		yield return new WaitForSeconds(delay);
		this.Reposition();
	}
	
	/// <summary>
	/// Periodically examines the position of the bird: how much off screen it is or how big is its different from player pos.
	/// </summary>
	private IEnumerator PositionChecker()
	{
		while (_autoReposition) {
		    // Destroy physics components when too far up
		    if (transform.position.y > 1.5 * gameCtrl.worldCeiling ) { // This should not happen, happens during RESET or Init
		        gameObject.SetActive(false);
	            Destroy(GetComponent<ConstantForce>());
	            Destroy(rigidbody);
		    }
		    
			if (isFlying) {
				// Respawns once the bird is more than a full view width from the camera
				// horizontally.
				if (Mathf.Abs(transform.position.x - gameCtrl.gameCam.transform.position.x) > gameCtrl.camViewWidth) {
				    this.isFlying = false;
					Reposition();
				}
			}
			yield return new WaitForSeconds(positionCheckIntervall);
		}
	}

	
}
