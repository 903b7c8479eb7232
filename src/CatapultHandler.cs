/*
 * Drives a catapult through sprite clips and sounds. Prepare winds it up. OnCatapultReady sets the
 * ready flag and notifies GameController. Launch clears that flag and keeps the object to throw.
 * OnCatapultLaunched then activates the object, tilts it and pushes it. Reset removes launched
 * ammo and returns the catapult to the idle clip.
 */
using UnityEngine;

[RequireComponent(typeof(exSpriteAnimation))]
public class CatapultHandler : MonoBehaviour {
	public enum animTag {Default = 0, Idle = 0, Prepare = 1, Launch = 2}
	/// <summary>
	/// Entries give positions in sounds, so that array needs a clip at each index used, such as
	/// Prepare at 0 and Launch at 1.
	/// </summary>
	public enum soundTags {Prepare, Launch, Missed, HitBad, HitOk, HitPerfect}
	
	private GameController gameCtrl;
	private exSpriteAnimation spriteAnim;
	
	private GameObject ammo;
	private bool _readyToLaunch;
	
	public AudioClip[] sounds;
	
	public float catapultForce = 1.1F;
	public float launchRandom = 10F;
	
	private void Start() {
		gameCtrl = GameController.instance;
		spriteAnim = GetComponent<exSpriteAnimation>();
		
		PlayAnimationClip(animTag.Idle);
	}

	public bool readyToLaunch {
		get {
			return _readyToLaunch;
		}
	}
	
	public void PlayAnimationClip(int idx) {
		spriteAnim.Play( spriteAnim.animations[idx].name );
	}
	
	public void PlayAnimationClip(animTag tag) {
		spriteAnim.Play( spriteAnim.animations[(int)tag].name );
	}

	private void OnCatapultReady() {
		_readyToLaunch = true;
		audio.PlayOneShot(sounds[(int)soundTags.Prepare]);
		
		gameCtrl.OnPinguReady();
	}
	
	private void OnCatapultLaunched() {
		if (ammo) {
			ammo.SetActive(true);
			// With launchRandom at 10, the rotation about world Z is between -10 and -5 degrees,
			// so the throw direction varies slightly.
			ammo.transform.Rotate(new Vector3(0,0,Random.Range(-launchRandom, -5F)), Space.World);
			// The impulse goes along the rotated right axis, so the tilt above decides the launch
			// direction.
			ammo.rigidbody.AddForce(ammo.transform.right * catapultForce, ForceMode.Impulse);
			
			gameCtrl.OnCatapultLaunched(ammo);
		}
	}
	
	public void Prepare() {
		PlayAnimationClip(animTag.Prepare);
		audio.PlayOneShot(sounds[(int)soundTags.Prepare]);
	}
	
	public void Launch(GameObject launchedObject) {
		_readyToLaunch = false;
		ammo = launchedObject;
		
		PlayAnimationClip(animTag.Launch);
		audio.PlayOneShot(sounds[(int)soundTags.Launch]);
	}
	
	public void Reset() {
		// Ammo is destroyed only after a launch and before the next ready signal. The camera
		// target is cleared first, which sends the camera back to its home pose.
		if (!_readyToLaunch && ammo != null) {
			gameCtrl.gameCam.followTarget = null;
			Destroy(ammo);
			ammo = null;
		}
			
		PlayAnimationClip(animTag.Idle);
	}
}
