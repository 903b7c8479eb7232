/*
 * Drives a physics-based flying character through launch, flight, bounce, roll, landing and crash,
 * keeping its phase in _state, which FixedUpdate switches on. HitLaunch and GroundLaunch set
 * Flying; while Flying, each physics step clamps speed, derives uplift and forward push from
 * orientation, height and vertical speed, and turns device tilt into rotation. Trigger contacts
 * run through OnTriggerEnter, and floor contact through HandleTouchDown, which picks Roll, Bounce,
 * Land or Crash. Reset restores the pose and rigidbody settings captured in Awake and builds the
 * sweet-spot rotation that flight measures against, and the game controller is told about
 * jump-off, catapult launch, landing and crashes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PinguHandler : MonoBehaviour
{
	// TYPEDEFS ####################################################################################
	
	public enum animTag {
		/// <summary>
		/// Values index spriteAnim.animations through PlayAnimationClip, so implicit members follow
		/// their predecessor: JumpFall = 3, LandSlide = 6, LandRoll = 7, CrashFly = 9, and Idle is
		/// an alias of 0.
		/// </summary>
		Default 	= 0, 	Idle = Default,
		Prepare			=  1,
		Jump 			=  2,	JumpFall,	
		Fly				=  4,	
		Land			=  5,	LandSlide,	LandRoll,
		CrashSideView	=  8,	CrashFly,
	}
	
	/// <summary>
	/// Values index the sounds array through (int) casts, so the array must be at least as long as
	/// the highest index played.
	/// </summary>
	public enum soundTags {
		Ready 		= 0,
		Launch		= 1,
		Land 		= 2,
		Crash 		= 3,
		Bounce 		= 4,
		Roll 		= 5,
		FlapWings 	= 6,
		FlapWingsReady 	= 7,
	}
	
	public enum stateTag {
		Default,
		Flying,
		Rolling,
		Landing,
		Landed,
		Crashed,
		Uncontrolled,
	}
	
	// CONSTS ######################################################################################
	
	const float PIHalf 		= Mathf.PI * 0.5f;
	const float Deg2Rad90 	= Mathf.Deg2Rad * 90;
	
	// PUBLIC PROPERTIES ###########################################################################

	public AudioClip[] sounds;	
	public exSprite sailingSprite;
	public GameObject dropShadowPrefab;
	public GameObject signPostPrefab;	
	
	public float jumpOffForce = 1;
	public float maxY = 5.2f;
	public float minY = 0.8f;
	/// <summary>
	/// Degrees; Reset writes it as the z angle of sweetSpotQuat, and flight also adds it into the
	/// sweet-spot divisor.
	/// </summary>
	public float sweetSpotAngle	= 10;
	public float sweetSpotUplift = 4;
	/// <summary>
	/// Degrees; half of it widens the sweet-spot divisor, and tilt times it sets the sprite's pitch
	/// target.
	/// </summary>
	public float pullUpRange = 10;
	public float constantUplift = 15;
	public float hitUplift = 2;
	float flapWingsPower = 4;
	float flapWingsCooldownTime = 1.5f;
	
	/// <summary>
	/// Caps velocity magnitude in flight and divides every normalized speed, so with 6 a
	/// speedNormalized of 0.25 means 1.5 units/s forward.
	/// </summary>
	float maxSpeed = 6;
	float sailThreshold = 0.65f; // above this sweetSpotFactor the isSailing kicks in
	float stallThreshold = 0.25f; // below this speedNormalized the player will be taken down to earth
	
	float touchDownLandSpeed = 0.15f;
	float touchDownCrashVerticalSpeed = 0.7f;
	/// <summary>
	/// Radians, compared in HandleTouchDown against the angle between velocity and the horizontal.
	/// </summary>
	float touchDownBounceAngleThreshold = 15 * Mathf.Deg2Rad;
	
	public bool debugPingu;
	public bool debugFlight;
	
	// PRIVATE PROPERTIES ##########################################################################
	
	// hugs
	GameController gameCtrl;
	/// <summary>
	/// Public so it can be assigned; Awake falls back to the component on this object when it is
	/// left empty.
	/// </summary>
	public exSpriteAnimation spriteAnim;
	TrailRenderer trailCtrl;
	CapsuleCollider colCapsule;
	
	
	// initial values
	Vector3 	startPosition;
	Quaternion 	startRotation;
	
	
	float lastFlapTime = 0;
	
	// flight dynamic values:
	float rigidbodyMass;
	float rigidbodyDrag;
	float currentSpeedPush;
	float currentUplift;
	
	/// <summary>
	/// Written each Flying step and forced to 1 or 0 by the isSailing setter; it also drives the
	/// sailing sprite's alpha.
	/// </summary>
	float sweetSpotFactor;
	Quaternion sweetSpotQuat;
	
	/// <summary>
	/// Only recomputed in the Flying branch, so FlapWings uses the value from the last physics
	/// step.
	/// </summary>
	float heightFactor;
	
	// flap wings boost power
	bool flapWingsReady = true;

	/// <summary>
	/// Horizontal device tilt, re-read at the start of every physics step whatever the state.
	/// </summary>
	float _pullUpFactor;
	stateTag _state = stateTag.Default;
	
	/// <summary>
	/// Only read and written by the isLanding setter and cleared by Reset.
	/// </summary>
	bool _isLanding = false;
	
	/// <summary>
	/// Scratch values; every method that uses them assigns them first, so they carry nothing
	/// between calls.
	/// </summary>
	float tmpFloat;
	Vector3 tmpVec3;
	Quaternion tmpQuat;
	Color tmpColor;
	
	ItemHandler tmpItemCtrl;
	BirdHandler tmpBirdCtrl;
	DropShadowHandler shadowCtrl;
	DistancePostHandler signPostCtrl;
	
	static Dictionary<string,int> ai;
	
	// MONOBEHAVIOUR MESSAGES ######################################################################
	
	void Awake() 
	{
		gameCtrl = GameController.instance;
		if(spriteAnim == null) { spriteAnim = GetComponent<exSpriteAnimation>(); }	
		
		if(sailingSprite) { sailingSprite.gameObject.SetActive(false); }
		
		colCapsule = GetComponent<CapsuleCollider>();
		
		// dist post stuff
		signPostCtrl = (Instantiate(signPostPrefab) as GameObject).GetComponent<DistancePostHandler>();		
		// The prefab's world position becomes its local offset once parented, so the post rides
		// along with the character at that offset.
		tmpVec3 = signPostCtrl.transform.position;
		signPostCtrl.transform.parent = transform;
		signPostCtrl.transform.localPosition = tmpVec3;
		signPostCtrl.gameObject.SetActive(false);
		
		// drop shadow
		shadowCtrl = (Instantiate(dropShadowPrefab) as GameObject).GetComponent<DropShadowHandler>();
		// The shadow stays off until a launch turns it on.
		shadowCtrl.shadowCaster = gameObject;
		shadowCtrl.enableShadow = false;
				
		// trail stuff
		trailCtrl = GetComponentInChildren<TrailRenderer>();
		
		// preserve
		startPosition = transform.position;
		startRotation = transform.rotation;
		
		// backup for temporary overrides
		rigidbodyMass = rigidbody.mass;
		rigidbodyDrag = rigidbody.drag;
		
		PlayAnimationClip(animTag.Default);
	}

	
  
	/// <summary>
	/// Tilt is refreshed before the switch, so it is current even in states that ignore it.
	/// </summary>
	public void FixedUpdate() 
	{
		AcceleratorInput.Refresh();
		_pullUpFactor = AcceleratorInput.TiltVector.x;
		
		// Only Flying and Rolling act here; every other state leaves motion entirely to the
		// rigidbody.
		switch(_state) {
			case stateTag.Flying:
				// After this clamp, horizontal speed is at most maxSpeed, so speedNormalized is at
				// most 1.
				if(rigidbody.velocity.magnitude > maxSpeed) {
					rigidbody.velocity = maxSpeed * rigidbody.velocity.normalized;
				}
								
				// The angle from the sweet-spot rotation is scaled by pullUpRange / 2 +
				// sweetSpotAngle; with the defaults that is 15 degrees, so being 15 degrees off
				// gives a ratio of 1.
				sweetSpotFactor = Mathfx.InverseCoserp(0, 1, 
					Quaternion.Angle(transform.rotation, sweetSpotQuat) / (pullUpRange / 2 + sweetSpotAngle));

				// The interpolation parameter runs from 1 at y = 0 to 0 at y = maxY; with maxY
				// 5.2, y = 2.6 gives 0.5.
				heightFactor = Mathfx.Coserp(0.4f, 1f, 1 - transform.position.y / maxY);
				tmpFloat = Mathf.Cos(Mathf.Deg2Rad * transform.eulerAngles.z);
				// Falling converts into forward push and climbing into braking: vy = -0.5,
				// heightFactor 1, level rotation gives 2.25, and the result is clamped to [-2, 4].
				currentSpeedPush = Mathf.Clamp(-4.5f * rigidbody.velocity.y * heightFactor * tmpFloat, -2f, 4f);
				// Defaults on the sweet spot at ground level give 4 * 1 * 1 + 15 = 19.
				currentUplift = sweetSpotUplift * sweetSpotFactor * heightFactor + constantUplift;

				// Below stall speed, lift is scaled down by a Hermite curve of forward speed.
				if(speedNormalized < stallThreshold) {
					currentUplift *= Mathfx.Hermite(0, 1, speedNormalized);
				}
				
				// With maxY 5.2 the cutoff is y > 4.42.
				if(transform.position.y / maxY > 0.85) { // to keep it from overshooting the camera angle
					currentUplift = 0;
				}				
				
				rigidbody.AddForce(currentSpeedPush, currentUplift, 0, ForceMode.Force);
				
				// Backward drift is cancelled, so horizontal velocity never stays negative after a
				// Flying step.
				if(rigidbody.velocity.x < 0) {
					tmpVec3 = rigidbody.velocity;
					tmpVec3.x = 0;
					rigidbody.velocity = tmpVec3;
				}
				
				// Tilt turns the body at 300 degrees per second per unit of tilt, while the
				// following Slerp pulls it back toward startRotation, so the pitch springs back
				// when the tilt is released.
				transform.Rotate(0, 0, Time.deltaTime * _pullUpFactor * 300);

				// restore steadyness
				transform.rotation = Quaternion.Slerp(transform.rotation, startRotation, Time.deltaTime * 10);
				
				// bring spriteAnim up/down
				spriteAnim.transform.rotation = 
					Quaternion.Slerp(spriteAnim.transform.rotation,
						Quaternion.Euler(0, 0, _pullUpFactor * pullUpRange + rigidbody.velocity.y * 8),
						Time.deltaTime * 40);
			break;
			
			// Roll sets drag to 0.3, so rolling slows until speedNormalized falls under
			// stallThreshold (vx < 1.5 with defaults), then it ends in Land.
			case stateTag.Rolling:
				if(speedNormalized < stallThreshold) {
					Land();
				}
				break;
		}
	} // End FixedUpdate
	
	// PROPERTIES ##################################################################################
	
	public bool visible {
		// Only toggles rendering; physics and state carry on.
		get { return spriteAnim.renderer.enabled; }
		set { spriteAnim.renderer.enabled = value; }
		
	}
		
	public float speed {
		get { return rigidbody.velocity.x;	}
	}
	
	public float speedNormalized {
		get { return rigidbody.velocity.x / maxSpeed;	}
	}
	
	public float verticalSpeed {
		get { return rigidbody.velocity.y;	}
	}
	
	public float verticalSpeedNormalized {
		get { return rigidbody.velocity.y / maxSpeed;	}
	}
	
	public float distanceTravelled {
		// Horizontal offset from the start, scaled and made positive.
		get { return Mathf.Abs((transform.position.x - startPosition.x) * gameCtrl.distanceScale);	}
	}
	
	public stateTag state {
		get { return _state; }
	}
	
	public bool isSailing { 
		// The setter forces sweetSpotFactor to 1 or 0, but the getter also needs enough forward
		// speed, so setting true can still read false.
		get { return sweetSpotFactor > sailThreshold && speedNormalized > stallThreshold; }
		set {
			if(value) {
				sweetSpotFactor = 1;
			} else {
				sweetSpotFactor = 0;
			}
		}
	}
	
	/// <summary>
	/// Write-only; it is ignored unless Flying and the value actually changes, so repeated sets do
	/// not restart the clip.
	/// </summary>
	public bool isLanding {
		set {
			if(value != _isLanding && _state == stateTag.Flying) {
				PlayAnimationClip(value ? animTag.Land : animTag.Fly);
				_isLanding = value;
			}
		}		
	}
	
	// PUBLIC METHODS ##############################################################################

	
	public void RefreshVisuals() {
		// The sprite shows only while sailing, and its alpha follows sweetSpotFactor.
		sailingSprite.gameObject.SetActive(isSailing);
		
		tmpColor = sailingSprite.color;
		tmpColor.a = sweetSpotFactor;
		sailingSprite.color = tmpColor;
		
		
		trailCtrl.enabled = speedNormalized > stallThreshold;
	}
	
	public void ShowSignPost(string txt) {
		signPostCtrl.gameObject.SetActive(true);
		signPostCtrl.crashText = txt;
	}
	
	public void ShowSignPost(float distance) {
		signPostCtrl.gameObject.SetActive(true);
		signPostCtrl.distance = distance;
	}
	
	public void HideSignPost() {
		signPostCtrl.gameObject.SetActive(false);
	}
	
	public void PlayAnimationClip(int idx) {
		// idx must be a valid index into animations.
		spriteAnim.Play(spriteAnim.animations[idx].name);
	}
	
	public void PlayAnimationClip(animTag tag) {
		spriteAnim.Play(spriteAnim.animations[(int)tag].name);
	}
	
	public void Reset() {
		
		_state = stateTag.Default;
		spriteAnim.Stop();
		// Chained assignment clears _isLanding first, then the isSailing setter zeroes
		// sweetSpotFactor.
		isSailing = _isLanding = false;
		visible = true;
		
		
		transform.position = startPosition;
		transform.rotation = startRotation;
		spriteAnim.transform.rotation = Quaternion.identity;
		
		// Built from startRotation with z replaced by sweetSpotAngle; the Flying branch measures
		// the current rotation against it.
		tmpVec3 = startRotation.eulerAngles;
		tmpVec3.z = sweetSpotAngle;
		sweetSpotQuat = Quaternion.Euler(tmpVec3);
		
		// Upright capsule while waiting; HitLaunch switches it to the x axis for flight.
		colCapsule.direction = 1; // y axis
		colCapsule.enabled = true;
		
		rigidbody.mass = rigidbodyMass;
		rigidbody.drag = rigidbodyDrag;
		// Gravity stays off until JumpOff, HitLaunch, GroundLaunch or a bounce enables it.
		rigidbody.useGravity = false;
		rigidbody.velocity = Vector3.zero;
		// Re-enables bird collisions only; item collisions are restored by HitLaunch.
		Physics.IgnoreLayerCollision(gameCtrl.pinguLayer, gameCtrl.birdLayer, false);
		
		shadowCtrl.enableShadow = false;
		HideSignPost();
		
		PlayAnimationClip(animTag.Default);
		
	} // End Reset
	
	public void Prepare() {
	
		PlayAnimationClip(animTag.Prepare);
	} // End Prepare
	
	
	/// <summary>
	/// Leaves _state unchanged, so FixedUpdate applies no flight forces until a launch sets Flying.
	/// </summary>
	public void JumpOff() {
		
		PlayAnimationClip(animTag.Jump);
		
		rigidbody.useGravity = true;
		// Vertical impulse is randomized between 0.8 and 1.5 times jumpOffForce.
		rigidbody.AddForce(Vector3.up * jumpOffForce * Random.Range(0.8f, 1.5f), ForceMode.Impulse);
		rigidbody.AddForce(Vector3.forward * 0.05f, ForceMode.Impulse);
		
		// Birds and items are ignored until HitLaunch restores both collisions.
		Physics.IgnoreLayerCollision(gameCtrl.pinguLayer, gameCtrl.birdLayer, true);
		Physics.IgnoreLayerCollision(gameCtrl.pinguLayer, gameCtrl.itemsLayer, true);
		
		gameCtrl.OnPinguJumpOff();
	} // End JumpOff
	
	
	
	public void FlapWings() {
		FlapWings(flapWingsPower);
	}
	
	public void FlapWings(float power) {
		
		// Works only while Flying and after the cooldown; other calls do nothing.
		if(_state == stateTag.Flying && flapWingsReady) {
			audio.PlayOneShot(sounds[(int)soundTags.FlapWings]);

			flapWingsReady = gameCtrl.gameGui.flapWingsReady = false;
			// Velocity change: with the default power 4, that is +0.3 forward and 4 * heightFactor
			// up.
			rigidbody.AddForce(power * 0.075f, power * heightFactor, 0, ForceMode.VelocityChange);
			StartCoroutine(FlapWingsCooldown(flapWingsCooldownTime));
		}
	} // End FlapWings
	
	
	
	public void HitLaunch(float launchForce) {
		
		// Snaps depth to the world plane so later contacts line up with the level.
		tmpVec3 = transform.position;
		tmpVec3.z = gameCtrl.worldZPos;
		transform.position = tmpVec3;
		
		colCapsule.direction = 0; // x axis
		
		// Zeroing velocity lets the launch impulse alone set the trajectory.
		rigidbody.velocity = Vector3.zero;
		rigidbody.useGravity = true;
		
		audio.PlayOneShot(sounds[(int)soundTags.Launch]);

		PlayAnimationClip(animTag.Fly);
		
		// launchForce 0.5 gives push 8 and uplift 2 * 2.5 = 5; a negative force gives uplift 2 *
		// 0.5 = 1, and 0 counts as positive because Mathf.Sign(0) is 1.
		currentSpeedPush = 1 + 14 * Mathf.Abs(launchForce);
		currentUplift =  hitUplift * (Mathf.Sign(launchForce) + 1.5f);

		rigidbody.AddForce(currentSpeedPush, currentUplift, 0, ForceMode.Impulse);
				
		Physics.IgnoreLayerCollision(gameCtrl.pinguLayer, gameCtrl.birdLayer, false);
		Physics.IgnoreLayerCollision(gameCtrl.pinguLayer, gameCtrl.itemsLayer, false);
		
		shadowCtrl.enableShadow = true;
		flapWingsReady = true;
		
		_state = stateTag.Flying;
	} // End HitLaunch
	
	
	
	/// <summary>
	/// Energizer contacts call this while Rolling to get airborne again.
	/// </summary>
	public void GroundLaunch(float launchForce = 1) {
		
		// Land disables the collider, so this turns contacts back on.
		collider.enabled = true;
		
		tmpVec3 = transform.position;
		tmpVec3.y = 0.1f;
		transform.position = tmpVec3;
		
		transform.rotation = startRotation;
		
		rigidbody.useGravity = true;
		
		rigidbody.drag = rigidbodyDrag;
		// With the default 1: push 0.1 and uplift 2/5 + 1/3 ≈ 0.73.
		currentSpeedPush = Mathf.Abs(launchForce) * 0.1f;
		currentUplift =  hitUplift / 5 + Mathf.Abs(launchForce / 3);
		
		rigidbody.AddForce(currentSpeedPush, currentUplift, 0, ForceMode.Impulse);
		
		audio.PlayOneShot(sounds[(int)soundTags.Launch]);

		PlayAnimationClip(animTag.Fly);
		
		shadowCtrl.enableShadow = true;
		_state = stateTag.Flying;
	} // End GroundLaunch
	
	
	
	public void CatapultLaunch(float startSpeed) {
		
		transform.parent = null;
		transform.rotation = startRotation;
		// The int overload of Random.Range excludes the maximum, so the tilt is 15 to 34 degrees
		// downward.
		transform.Rotate(Vector3.forward, -Random.Range(15, 35));
		transform.Translate(0, 0.1f, 0, Space.World);
		
		// Impulse along the tilted right axis, of size 2 + startSpeed; _state is left to whatever
		// the controller's callback does.
		rigidbody.AddForce(transform.right * (2 + startSpeed), ForceMode.Impulse);
		
		audio.PlayOneShot(sounds[(int)soundTags.Launch]);
		
		shadowCtrl.enableShadow = true;
		
		gameCtrl.OnCatapultLaunched(gameObject);
	} // End CatapultLaunch
	
	
	
	public void OnGamePaused() {
		// Sleep and WakeUp freeze and resume the body while the game is paused.
		rigidbody.Sleep();
	} // End OnGamePaused
	
	
	
	public void OnGameUnpaused() {
		rigidbody.WakeUp();
	} // End OnGameUnpaused
	
	
	// EVENT HANDLERS ##############################################################################
	
	public void OnReadyAnimDone() {
		// Plays the ready sound, then lets the controller move on.
		audio.PlayOneShot(sounds[(int)soundTags.Ready]);
		gameCtrl.OnPinguReady();
	} // End OnReadyAnimDone
	
	
	
	public void OnJumpOffAnimDone() {
		PlayAnimationClip(animTag.JumpFall);
	} // End OnJumpOffAnimDone
	
	
	
	// NON-EVENT HANDLERS ##########################################################################
	
	public void HandleTouchDown() {
		// Anything other than Flying, or |vy| of at least 0.7 * maxSpeed (4.2 units/s), crashes.
		if(_state == stateTag.Flying && Mathf.Abs(verticalSpeedNormalized) < touchDownCrashVerticalSpeed) {
			// Forward speed must exceed 0.9 units/s (0.15 * 6), otherwise it is a plain landing.
			if(speedNormalized > touchDownLandSpeed) {
				// PIHalf - atan(vx / -vy) is the descent angle from horizontal: vx 4, vy -0.5
				// gives about 7 degrees and rolls; vx 3, vy -2 gives about 34 degrees and bounces
				// or lands.
				if(touchDownBounceAngleThreshold > PIHalf - Mathf.Atan(rigidbody.velocity.x / -rigidbody.velocity.y)) {
					Roll();
				} else {
					if(isSailing) {
						audio.PlayOneShot(sounds[(int)soundTags.Bounce]);
						// The rebound uses 60 percent of the impact's vertical speed.
						Bounce(Mathf.Abs(rigidbody.velocity.y) * 0.6f, true);
					} else {
						Land();
					}
				}
			} else {
				Land();
			}
		} else {
			Crash();
		}
	} // End HandleTouchDown
	
	
	public void Bounce() {
		Bounce(1, true);
	}
	
	/// <summary>
	/// forceUpwards always kicks up and slightly back; otherwise the kick opposes the incoming
	/// vertical direction and adds a 0.5 forward impulse.
	/// </summary>
	public void Bounce(float factor, bool forceUpwards) {
		
		isSailing = false;
		
		tmpVec3 = rigidbody.velocity;
		
		// Mathf.Sign returns 1 for zero, so zero vertical speed counts as rising in the non-upward
		// branch.
		tmpFloat = Mathf.Sign(tmpVec3.y);
		
		tmpVec3.y = 0;
		rigidbody.velocity = tmpVec3;
		
		if(forceUpwards) {
			transform.Translate(0, 0.02f, 0);
			rigidbody.AddForce(-0.15f, 0.1f + factor, 0, ForceMode.VelocityChange);
		} else {
			transform.Translate(0, -0.02f * tmpFloat, 0);
			rigidbody.AddForce(0, -tmpFloat * (0.1f + factor), 0, ForceMode.VelocityChange);
			rigidbody.AddForce(0.5f, 0, 0, ForceMode.Impulse);
		}
		
		rigidbody.useGravity = true;
		
		PlayAnimationClip(animTag.Fly);
		
		// Any caller, including Roll and Rolling contacts, is returned to Flying.
		_state = stateTag.Flying;
	} // End Bounce
	
	
	
	public void Roll() {
		
		_state = stateTag.Rolling;
		
		audio.PlayOneShot(sounds[(int)soundTags.Roll]);

		PlayAnimationClip(animTag.LandRoll);
		
		isSailing = false;
		rigidbody.useGravity = false;
		
		tmpVec3 = transform.position;
		// Pins the body to the floor with gravity off and vertical speed cleared, so it slides
		// horizontally.
		tmpVec3.y = gameCtrl.worldFloor + 0.06f;
		transform.position = tmpVec3;
		
		transform.rotation = startRotation;
		spriteAnim.transform.rotation = Quaternion.identity;
				
		tmpVec3 = rigidbody.velocity;
		tmpVec3.y = 0;
		rigidbody.velocity = tmpVec3;
		
		// Low drag lets the roll carry on until the Rolling branch of FixedUpdate calls Land.
		rigidbody.drag = 0.3f;
		
	} // End Roll
	
	
	
	/// <summary>
	/// Uncontrolled matches no FixedUpdate case, so flight forces and tilt stop while gravity and
	/// velocity remain.
	/// </summary>
	public void Uncontroll() {
		if(_state == stateTag.Rolling) {
			PlayAnimationClip(animTag.Fly);
		}
		_state = stateTag.Uncontrolled;
		isSailing = false;
	} // End Uncontroll
	
	
	
	public void CrashLand() {
		Uncontroll();
		
		audio.PlayOneShot(sounds[(int)soundTags.Roll]);

		PlayAnimationClip(animTag.CrashFly);
		
		// Velocity change of +1 forward and -0.5 down; the controller is not notified here.
		rigidbody.AddForce(1, -0.5f, 0, ForceMode.VelocityChange);
		
	} // End CrashLand
	
	
	
	public void Land() {
		Land(rigidbody.velocity.x, false);
	}
	
	public void Land(float speed) {
		Land(speed, false);
	}
	
	public void Land(float speed, bool crashLand) {
		
		_state = stateTag.Landed;
		
		isSailing = false;
		// A disabled collider makes OnTriggerEnter ignore any further contacts.
		collider.enabled = false;
		
		rigidbody.useGravity = false;
		rigidbody.drag = 3f;
		rigidbody.velocity = Vector3.zero;
		// Drag 3 then brakes this impulse into a slide: speed 2 gives an impulse of 7.
		rigidbody.AddForce(Vector3.right * (2f + speed * 2.5f), ForceMode.Impulse);
		
		tmpVec3 = transform.position;
		tmpVec3.y = gameCtrl.worldFloor + 0.1181946f;
		transform.position = tmpVec3;
		
		transform.rotation = startRotation;
		spriteAnim.transform.rotation = Quaternion.identity;
		
		PlayAnimationClip(animTag.LandSlide);
		
		// crashLand chooses the crash sound and callback instead of the landing ones.
		if(crashLand) {
			audio.PlayOneShot(sounds[(int)soundTags.Crash]);
			gameCtrl.OnPinguCrashed(false);
		} else {
			audio.PlayOneShot(sounds[(int)soundTags.Land]);
			gameCtrl.OnPinguLanded();
		}
		
	} // End Land
	
	
	
	/// <summary>
	/// Unlike Land, there is no slide: velocity is zeroed and the body is pinned to the floor.
	/// </summary>
	public void Crash() {
		
		PlayAnimationClip(animTag.CrashSideView);
		
		_state = stateTag.Crashed;
		
		collider.enabled = false;
		
		shadowCtrl.enableShadow = false;
		isSailing = false;		
		audio.PlayOneShot(sounds[(int)soundTags.Crash]);

		tmpVec3 = transform.position;
		tmpVec3.y = gameCtrl.worldFloor + 0.08858885f;
		transform.position = tmpVec3;
		
		transform.rotation = startRotation;
		spriteAnim.transform.rotation = Quaternion.identity;
		
		rigidbody.velocity = Vector3.zero;
		rigidbody.useGravity = false;
		
		gameCtrl.OnPinguCrashed();
	} // End Crash
	
	
	
	// COROUTINES ##################################################################################
	
	IEnumerator FlapWingsCooldown(float delay) {
		// Waits flapWingsCooldownTime seconds (1.5), then re-arms both the local flag and the GUI
		// flag.
		yield return new WaitForSeconds(flapWingsCooldownTime);
		gameCtrl.gameGui.flapWingsReady = flapWingsReady = true;
	} // FlapWingsCooldown
	
	
	
	// COLLISION DETECTION  ########################################################################
	
	public void OnTriggerEnter(Collider otherCol) {
		// Land and Crash disable the collider, so landed or crashed characters react to nothing
		// here.
		if(collider.enabled) {
			tmpItemCtrl = otherCol.GetComponent<ItemHandler>();
			
			if(tmpItemCtrl) { 
				// Any object with an ItemHandler gets this call and plays its hit sound, whatever
				// its tag.
				tmpItemCtrl.TimedColliderOff(0.25F);
				
				if(tmpItemCtrl.hitSound != null) {
					audio.PlayOneShot(tmpItemCtrl.hitSound);
				}
			}
			
			switch(otherCol.tag) {
				case "Bird": // hit in a surprised way :-)
					// Birds bounce the character only while the controller reports PinguFlying.
					if(gameCtrl.gameState == GameController.stateTag.PinguFlying) {
						tmpBirdCtrl = otherCol.GetComponent<BirdHandler>();
						
						audio.PlayOneShot(gameCtrl.birdSounds[0]);
	
						Bounce(1.5f, true);
					}
					break;
					
					
				case "Balloon": // fly to ballon, it bursts! ;-)
					
					if(tmpItemCtrl && tmpItemCtrl.isConsumeable) {
						gameCtrl.ConsumeGameItem(tmpItemCtrl);
						tmpItemCtrl.Consume(true);
					}
					break;
					
					
				case "Pickup": // fly to pickup
					if(tmpItemCtrl) {
						if(tmpItemCtrl.isConsumeable) {
							gameCtrl.OnPickupPicked(tmpItemCtrl);
							gameCtrl.ConsumeGameItem(tmpItemCtrl);
							tmpItemCtrl.Consume(true);
						}
						// A pickup carried by a bird also makes the bird release its cargo and
						// queues the bird's own item for delayed consumption.
						if(tmpItemCtrl.transform.parent.CompareTag("Bird")) {
							// plays "burp" also see above
							audio.PlayOneShot(gameCtrl.birdSounds[0]);
							
							tmpBirdCtrl = tmpItemCtrl.transform.parent.GetComponent<BirdHandler>();
							if(tmpBirdCtrl) {
								tmpBirdCtrl.OnCargoReleased();
							}
							
							ItemHandler tmpIH = tmpBirdCtrl.GetComponent<ItemHandler>();
							if(tmpIH && tmpIH.isConsumeable) {
								tmpIH.ConsumeDelayed(2);
							}
						}
					}
					break;
					
					
				case "Energizer":
					if(tmpItemCtrl) {
						// Equal forward and upward impulse of the item's value; when Rolling,
						// GroundLaunch then adds its own impulse.
						rigidbody.AddForce(tmpItemCtrl.value, tmpItemCtrl.value, 0, ForceMode.Impulse);
						
						if(tmpItemCtrl.isConsumeable) {
							gameCtrl.ConsumeGameItem(tmpItemCtrl);
							tmpItemCtrl.Consume(true);
						}
						
						if(_state == stateTag.Rolling) {
							GroundLaunch();
						}
					}
					break;
					
				case "Thrower": // ... or colliding with floor
					
					// Ground-layer contacts go to HandleTouchDown unless already rolling along the
					// floor.
					if(otherCol.gameObject.layer == gameCtrl.groundLayer) {
						if(_state != stateTag.Rolling) {
							HandleTouchDown();
						}
					} else if(tmpItemCtrl) {
						if(tmpItemCtrl.isConsumeable) {
							gameCtrl.ConsumeGameItem(tmpItemCtrl);
							tmpItemCtrl.Consume(true);
						}
					
						Bounce(tmpItemCtrl.value, true);
					} else {
						Bounce();
					}
					break;
					
					
				case "Bouncer":
					if(tmpItemCtrl) {
						if(tmpItemCtrl.isConsumeable) {
							gameCtrl.ConsumeGameItem(tmpItemCtrl);
							tmpItemCtrl.Consume(true);
						}
						// The factor grows with impact speed: value 2 and vy -3 (normalized 0.5)
						// give 2 * 0.75 = 1.5.
						Bounce(tmpItemCtrl.value * (0.5f + Mathf.Abs(verticalSpeedNormalized) / 2), false);
					} else {
						Bounce();
					}
					rigidbody.AddForce(0.25f, 0, 0, ForceMode.Impulse);
					break;
					
					
				case "Blocker": // crush into lodge ;-)
					CrashLand();
					break;
			}
		}
	} // End OnTriggerEnter
	
} // End PinguHandler
