/*
 * Cargo hangs on a hook without physics until Release adds a Rigidbody and moves it to the
 * controller's item physics layer. It then falls straight down until its trigger meets the ground
 * layer. On landing the Rigidbody is removed, the layer saved at release is restored and the
 * height is pinned to cargoGroundPosition. Pickup also removes any Rigidbody. Landing reads the
 * Rigidbody, so Release must come first.
 */
using UnityEngine;

public class CargoHandler : MonoBehaviour {
	/// <summary>
	/// Values index spriteAnim.animations, and Default and Hooked share 0, so Landed (3) plays the
	/// fourth clip.
	/// </summary>
	private enum animTag {Default = 0, Hooked = 0, Released = 1, Falling = 2, Landed = 3}
	
	private GameController gameCtrl;
	private exSpriteAnimation spriteAnim;
	private int homeLayer;
	private Vector3 tmpVec3;
	
	public float cargoMass = 2F;
	public float cargoGroundPosition = 0.14F;
	
	private void Start() {
		gameCtrl = GameController.instance;
		spriteAnim = GetComponent<exSpriteAnimation>();
		homeLayer = gameObject.layer;
		
		PlayAnimationClip(animTag.Hooked);
	}
	
	public void Pickup() {
		PlayAnimationClip(animTag.Hooked);
		if (rigidbody != null) {
			rigidbody.velocity = Vector3.zero;
			Destroy(rigidbody);
		}
		
	}
	
	public void Release() {
		// The layer is saved here so that landing can undo the switch to the physics layer.
		homeLayer = gameObject.layer;
		gameObject.layer = gameCtrl.itemsRBLayer;
		gameObject.AddComponent<Rigidbody>();
		rigidbody.mass = cargoMass;
		// Only Y movement stays free, so the cargo drops straight down without tipping.
		rigidbody.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation;
		
		PlayAnimationClip(animTag.Released);
	}
	
	private void PlayAnimationClip(animTag tag) {
		if (spriteAnim) {
			spriteAnim.Play(spriteAnim.animations[(int)tag].name);
		}
	}

	public void OnTriggerEnter(Collider otherCol) {
		//if landed
		if (otherCol.gameObject.layer == gameCtrl.groundLayer) {
			rigidbody.velocity = Vector3.zero;
			Destroy(rigidbody);
			gameObject.layer = homeLayer;
			PlayAnimationClip(animTag.Landed);
			
			//once on the ground, fix the height at the ground position
			tmpVec3 = transform.position;
			tmpVec3.y = cargoGroundPosition;
			transform.position = tmpVec3;
		}
	}
}
