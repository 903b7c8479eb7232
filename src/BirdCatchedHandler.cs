/*
 * Flight physics for a bird that has caught the penguin, added as a component at runtime. Awake
 * adds an audio source and a rigidbody that may move only vertically, and starts an optional
 * turbo. Update decays the forward speed held on BirdHandler and adds any turbo push. FixedUpdate
 * pushes down above maxY, trades vertical velocity for speed, applies lift or sinking, and tilts
 * the bird with its climb. FlapWings adds an impulse weighted by height and timing. Trigger tags
 * decide a hand-off to another speed bird, a boost flap, a throw or a crash; the last two release
 * control and clean up.
 */
using UnityEngine;

public class BirdCatchedHandler : MonoBehaviour
{
	/// <summary>
	/// Awake copies this value into the rigidbody mass. Awake runs inside AddComponent, so a weight
	/// assigned later also needs rigidbody.mass set, as DoCatchPingu does.
	/// </summary>
	public float weight = 4.75f;
	public float flapForce = 5f;
    public float flapSpeedPush = 0.1f;
	public float constantUplift = 8f;
	public float drag = 0.6f;
	
	public float lastFlapTime;
	
	public BirdHandler birdCtrl;
	private GameController gameCtrl;
	private TurboHandler turboCtrl;
	private Vector3 downForce = Vector3.up * -2.5f;
	private float heightFactor;
	private float currentUplift;
	private float currentSpeedPush;
	
	private float tmpFloat;
	private Vector3 tmpVec3;
	private Quaternion tmpQuat;
	
	
	private void Awake()
	{
		gameCtrl = GameController.instance;
		birdCtrl = GetComponent<BirdHandler>();
		turboCtrl = GetComponent<TurboHandler>();
		
		gameObject.AddComponent<AudioSource>();
		// birdSounds is indexed 0 to 3 in this class, so it needs at least four clips.
		audio.clip = gameCtrl.birdSounds[1]; // struggle
		audio.playOnAwake = audio.loop = false;
		audio.PlayOneShot(gameCtrl.birdSounds[0]); //startle
		
		gameObject.AddComponent<Rigidbody>();
		rigidbody.mass = weight;
		rigidbody.drag = drag;
		// Rotation is frozen for the physics engine, so FixedUpdate sets the tilt by hand.
		rigidbody.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation;
		rigidbody.interpolation = RigidbodyInterpolation.Extrapolate;
		lastFlapTime = Time.time;
		
		if (turboCtrl != null) {
		    // The turbo push is added to speed every second in Update until OnTurboStopped zeroes
		    // it.
		    this.currentSpeedPush = turboCtrl.turboSpeedPush;
		    turboCtrl.StartEngine(this);
		    gameObject.layer = gameCtrl.birdLayer;
		}
	}
	
	public void Update()
	{
		if (rigidbody) {
			// At 60 fps the factor is about 0.9972 per frame, so roughly 16% of speed and uplift
			// is lost each second.
			tmpFloat = 1f - (0.17f * Time.deltaTime); // speed reduction factor
			birdCtrl.speed *= tmpFloat;
			currentUplift *= tmpFloat;
			birdCtrl.speed += currentSpeedPush * Time.deltaTime;
		}
	}
	
	public void FixedUpdate()
	{
		if (rigidbody) {
			// Above maxY the struggle sound plays, a downward velocity change is applied and speed
			// shrinks by deltaTime per step.
			if (transform.position.y > birdCtrl.maxY) {
				if (!audio.isPlaying) {
					audio.Play();
				}
				rigidbody.AddForce(downForce * Time.deltaTime, ForceMode.VelocityChange);
				birdCtrl.speed *= 1f - Time.deltaTime;
			}
			// Climbing costs speed and falling gains it. A vertical velocity of 1 over a 0.02 s
			// step removes 0.056.
			birdCtrl.speed -= 2.8f * rigidbody.velocity.y * Time.deltaTime; // ~ air resistance applied
			// Below a speed of 0.05 the bird only sinks and gets no lift.
			if (birdCtrl.speed < 0.05) {
			    rigidbody.AddForce(downForce * Time.deltaTime, ForceMode.VelocityChange);
			}
			else {
				// Lift is the current uplift, refilled on each flap and then decaying in Update,
				// plus 1.5 times the turbo push.
				rigidbody.AddForce(Vector3.up * (currentUplift + 1.5f * currentSpeedPush), ForceMode.Force);
			}
			if (rigidbody.velocity.y > 0) {
				// The nose turns 15 degrees per unit of climbing velocity but only 8 per unit of
				// falling. A climb of 2 gives 30 degrees.
				tmpQuat.eulerAngles = new Vector3(0, 0, rigidbody.velocity.y * 15);
			} else {
				tmpQuat.eulerAngles = new Vector3(0, 0, rigidbody.velocity.y * 8);
			}
			// Slerp at 4 x deltaTime eases the tilt toward the target instead of snapping to it.
			transform.rotation = Quaternion.Slerp(transform.rotation, tmpQuat, Time.deltaTime * 4);
		}
	}
	
	public void FlapWings()
	{
		this.FlapWings(1f);
	}

    /// <summary>
    /// Deprecated flap wing function 12.01.13
    /// </summary>
    /// <param name="power">Power.</param>
	public void OLD_FlapWings(float power)
	{
		birdCtrl.PlayAnimationClip(BirdHandler.animTag.Flap);
		audio.PlayOneShot(gameCtrl.birdSounds[2], power);
		if (rigidbody) {
			// <!> seemingly wrong: flapping power should depend on height, so test <!>
			tmpFloat = transform.position.y / birdCtrl.maxY;	// max height allowed for birds		
			heightFactor = Mathf.Lerp(1f, 0f, tmpFloat * tmpFloat * (3 - 2 * tmpFloat));
			rigidbody.AddForce(Vector3.up * heightFactor * flapForce * power, ForceMode.Impulse);
			if (turboCtrl == null) {
				birdCtrl.speed += flapForce * flapSpeedPush * power;
			} else {
				birdCtrl.speed += flapForce * flapSpeedPush * power / 2f;
			}
			currentUplift = constantUplift;
		}
		lastFlapTime = Time.time;		
	}
	
	/// <summary>
	/// Flap the wings. A flap adds momentary force proportional to the size of the flap and its distance from the last,
	/// and is reduced by the distance of the bird from its home altitude.
	/// Flapping too often brings the flap force to zero.	
	/// </summary>
	/// <param name='power'>
	/// Scales the power of the flap by a factor. '1' brings in no modification
	/// </param>
	public void FlapWings(float power)
	{
	    birdCtrl.PlayAnimationClip(BirdHandler.animTag.Flap);
		audio.PlayOneShot(gameCtrl.birdSounds[2], power);
		if (rigidbody) {
			tmpFloat = transform.position.y / birdCtrl.maxY;	// max height allowed for birds		
			// The time since the last flap is offset by half the speed. With speed 1 and 0.8 s
			// elapsed this gives |0.8 - 0.5| = 0.3, which falls inside the window.
			float timeDelay = Mathf.Abs(Time.time - lastFlapTime - this.birdCtrl.speed / 2f); // time since last flap
			if (timeDelay > 0.25f && timeDelay < 1f) {
				// The smoothstep of relative height picks the factor. At half of maxY, t = 0.5, so
				// this branch gives 0.45 and the other gives 0.55.
				heightFactor = Mathf.Lerp(0.65f, 0.25f, tmpFloat * tmpFloat * (3 - 2 * tmpFloat));
			}
			else {
				heightFactor = Mathf.Lerp(1f, 0.10f, tmpFloat * tmpFloat * (3 - 2 * tmpFloat));
			}
			
			rigidbody.AddForce(Vector3.up * heightFactor * flapForce * power, ForceMode.Impulse);
			if (turboCtrl == null) {
				// With the defaults, power 1 and factor 0.55, the gain is 5 x 0.1 + 0.55 / 8,
				// about 0.57. With a turbo the gain is 0.25.
				birdCtrl.speed += flapForce * flapSpeedPush * power + heightFactor / 8f;
			} else {
				birdCtrl.speed += flapForce * flapSpeedPush * power/2f;
			}
			currentUplift = constantUplift;
		}
		lastFlapTime = Time.time;
	}
	
	// Mark this object as ready for remove, do some cleanup when finished
	public void CleanUpAndRemove()
	{
	    // The collider is disabled first so no further triggers arrive. Audio survives 2 s so
	    // running sounds can finish, and the component itself goes after 5 s.
	    if (collider) {
	        collider.enabled = false;
	    }
	    if(turboCtrl != null) {
	        turboCtrl.StopEngine();
	    }
	    if (rigidbody) {
	        Destroy(rigidbody);
	    }
	    if (audio ) {
	        Destroy(audio, 2f);
	    }
	    Destroy(this, 5f);
	}
	
	public void OnTurboStopped()
	{
	    // Dropping the turbo reference keeps CleanUpAndRemove from stopping the engine again.
	    this.currentSpeedPush = 0f;
	    this.turboCtrl = null;
	}
	
	public void DoThrowPingu (PinguHandler pingu)
	{
		if (pingu) {
			audio.PlayOneShot(gameCtrl.birdSounds[0]); // startle
			gameCtrl.controlledBird = null;
			// The penguin is launched with four times the bird's speed. The bird is then parked
			// level at floor height.
			birdCtrl.catchedPinguCtrl.CatapultLaunch(birdCtrl.speed * 4f);
		}
		birdCtrl.speed = 0f;
		tmpVec3 = transform.position;
		tmpVec3.y = birdCtrl.floorPosY;
		transform.position = tmpVec3;
		transform.rotation = Quaternion.identity;
	}
	
	public void DoBirdCrashed(PinguHandler pingu)
	{
		if (pingu) {
	        // The penguin lands carrying the bird's current speed.
	        pingu.Land(birdCtrl.speed);
		}
	    birdCtrl.speed = 0f;
	    audio.PlayOneShot(gameCtrl.birdSounds[3]);
		tmpVec3 = transform.position;
		tmpVec3.y = birdCtrl.floorPosY;
		transform.position = tmpVec3;
		transform.rotation = Quaternion.identity;
	}
	
	public void OnTriggerEnter(Collider otherCol)
	{
	    // Thrower and Blocker disable the collider before acting, so later trigger events are
	    // skipped.
	    if ( this.collider.enabled ) {
	        switch (otherCol.tag) {
	            case "Bird":
	                if (otherCol.gameObject.layer == gameCtrl.speedBirdLayer) { // only another speed bird can trigger a change
	                    BirdHandler birdCtrl = otherCol.GetComponent<BirdHandler>();
	                    // The other speed bird takes the penguin. Only if it succeeds does this
	                    // bird drop its reference and clean itself up.
	                    if (birdCtrl.DoCatchPingu(this.birdCtrl.catchedPinguCtrl)) {
	                        this.collider.enabled = true;
	                        this.birdCtrl.catchedPinguCtrl = null;
	                        this.birdCtrl.PlayAnimationClip(BirdHandler.animTag.Default);
	                        this.CleanUpAndRemove();
	                    }
	                }
	                break;
	            case "Energizer":
	                // Resetting the flap time makes the elapsed time 0 in FlapWings, so the timing
	                // term becomes half the speed. A speed of 1 gives 0.5, which lands in the
	                // reduced-force window.
	                this.lastFlapTime = Time.time;
	                this.FlapWings(1.4f);
	                this.enabled = true;
	                break;
	            case "Thrower":
	                this.collider.enabled = false;
	                this.DoThrowPingu(this.birdCtrl.catchedPinguCtrl);
	                this.gameCtrl.controlledBird = null;
	                if (otherCol.audio != null) {
	                    otherCol.audio.Play();
	                }
					// Removing BirdHandler stops the bird's own forward movement and
					// repositioning.
					Destroy(this.birdCtrl);
	                this.CleanUpAndRemove();
	                break;
	            case "Blocker":
	                this.collider.enabled = false;
	                this.DoBirdCrashed(this.birdCtrl.catchedPinguCtrl);
	                this.gameCtrl.controlledBird = null;
	                if (otherCol.audio != null) {
	                    otherCol.audio.Play();
	                }
					Destroy(this.birdCtrl);
	                this.CleanUpAndRemove();
	                break;
	        }
	    }
	}

	
}
