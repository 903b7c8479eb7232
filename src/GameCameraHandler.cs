/*
 * Saves the camera's home pose in Awake. Setting followTarget to a target starts following, and
 * setting it to null stops following and restores the home pose. While following, FixedUpdate
 * eases the camera toward the target. Height is clamped to minY..maxY, depth zooms with the
 * penguin's speed, and the camera can bank with the target. StartIntro plays the intro animation,
 * FinishIntro speeds it up and OnIntroFinished reports to GameController.
 */
using UnityEngine;

public class GameCameraHandler : MonoBehaviour {
	public bool bankWithTarget;
	public float introSpeed = 1F;
	public float dampingX = 5F;
	public float dampingY = 5F;
	public float dampingBank = 50F;
	public float speedDampFactor = 1F;
	public float minY = .5F;
	public float maxY = 1.5F;
	public float minZoomPos = 1.2F;
	public float maxZoomPos = 4F;
	public Vector3 targetOffset;
	
	private Transform _target;
	private bool _isFollowing;
	private Vector3 homePosition;
	private Quaternion homeRotation;
	private float baseFOV;
	private Vector3 offsetVector = Vector3.zero;
	
	private Vector3 tmpVec3;
	private float tmpFloat;
	
	private GameController gameCtrl;
	
	private void Awake() {
		gameCtrl = GameController.instance;
		
		homePosition = transform.position;
		homeRotation = transform.rotation;
		baseFOV = camera.fieldOfView;
	}
	
	private void FixedUpdate() {
		if (_target && _isFollowing) {
			tmpVec3 = _target.position + offsetVector;
			// Height eases toward the target first and is then clamped, so it never leaves
			// minY..maxY.
			tmpVec3.y = Mathf.Clamp(Mathf.Lerp(transform.position.y, tmpVec3.y, Time.deltaTime * dampingY), minY, maxY);
			
			//zoom when updating position
			tmpFloat = gameCtrl.pinguCtrl.speedNormalized*speedDampFactor;
			// Smoothstep t²(3-2t) eases the zoom. With defaults, speed 0.25 gives about 0.156 and
			// z≈1.64, while 0.5 gives z=2.6.
			tmpVec3.z = Mathf.Lerp(minZoomPos, maxZoomPos, tmpFloat*tmpFloat*(3-2*tmpFloat));
			
			transform.position = Vector3.Lerp(transform.position, tmpVec3, Time.deltaTime * dampingX);
			
			if (bankWithTarget) {
				tmpVec3 = transform.rotation.eulerAngles;
				tmpVec3.z = -Mathf.LerpAngle(transform.eulerAngles.z, _target.transform.eulerAngles.z, Time.deltaTime * dampingBank);
				transform.eulerAngles = tmpVec3;
			}
		} else
			_isFollowing = false;
	}

	/* INTERFACE STARTS HERE */
	
	public bool isFollowing {
		get {
			return _isFollowing;
		}
	}
	
	public Transform followTarget {
		get {
			return _target;
		}
		set {
			if (value) {
				// Only the x and y of this offset affect the followed position, because
				// FixedUpdate replaces z with the zoom value.
				offsetVector = targetOffset + new Vector3(0,0,value.position.z - transform.position.z);
				
				_target = value;
				_isFollowing = true;
			} else {
				_isFollowing = false;
				_target = null;
				
				transform.position = homePosition;
				transform.rotation = homeRotation;
			}
		}
	}
	
	public void StartIntro() {
		_isFollowing = false;
		if (animation) {
			animation[animation.clip.name].speed = introSpeed;
			animation.Rewind();
			animation.Play();
		}
	}

	public void FinishIntro() {
		if (animation) {
			// Each call triples the current speed, so two calls make the clip nine times faster
			// than introSpeed.
			animation[animation.clip.name].speed *= 3F;
		}
	}
	
	public void OnIntroFinished() {
		gameCtrl.OnCamIntroFinished();
	}
}
