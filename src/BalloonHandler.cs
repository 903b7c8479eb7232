/*
 * Drives a balloon that bobs at its home spot and may carry a cargo item as a child. Start
 * registers PlopBalloon as the ItemHandler's consume callback. A true flag pops the balloon and
 * lets go of unconsumed cargo, while a false flag restores its look. OnCargoReleased stops the
 * bobbing and adds a rigidbody with an upward constant force so the balloon rises. A coroutine
 * then polls the height and strips the physics once the balloon passes the world ceiling. Reset
 * re-hangs the cargo, removes the rise physics and returns the balloon to its home position.
 */
using UnityEngine;
using System.Collections;

[RequireComponent (typeof (ItemHandler))]

public class BalloonHandler : MonoBehaviour
{
    public ItemHandler cargoItem;
    
    private GameController gameCtrl;
    private ItemHandler itemCtrl;
    private exSpriteAnimation spriteAnim;
    private Vector3 homePosition;
    private Vector3 cargoHookedPosition;
    private float minAnimatedY, maxAnimatedY;
    
    private bool noCargo = true;
    
    /// <summary>
    /// Seconds between height checks while the balloon rises.
    /// </summary>
    private float verticalPositionCheckIntervall = 0.2f;
	
	
	private void Start()
	{
	    gameCtrl = GameController.instance;
	    itemCtrl = GetComponent<ItemHandler>();
		// Consumption function transfer pointer from ItemHandler component
	    itemCtrl.ConsumeDelegate = new ItemHandler.ConsumeDelegateType(PlopBalloon); 
	    spriteAnim = GetComponent<exSpriteAnimation>();
	    homePosition = transform.position;

        if (cargoItem) {
            noCargo = false;
            // The hook point is stored in local space, so Reset can re-hang the cargo at the same
            // place relative to the balloon.
            cargoHookedPosition = cargoItem.transform.localPosition;
        }

        this.Reset();
        // Without cargo the balloon is released at once, after Reset has set it at home.
        if (!cargoItem) {
            OnCargoReleased();
        }
	}
	
	public void Reset()
	{
        noCargo = true;
	    if (cargoItem) {
	        // The cargo is re-parented before its local position is set, so that position is
	        // measured from the balloon.
	        cargoItem.transform.parent = transform;
	        cargoItem.transform.localPosition = cargoHookedPosition;
	        CargoHandler cargoCtrl = cargoItem.GetComponent<CargoHandler>();
	        if (cargoCtrl) {
	            cargoCtrl.Pickup();
	        }
            noCargo = false;
	    }
		transform.position = homePosition;
	    // These lines remove the components OnCargoReleased adds, so the balloon stays at home
	    // instead of rising again.
	    Destroy(GetComponent<ConstantForce>());
	    Destroy(rigidbody);
		// A random start phase and a speed between 0.8 and 1.2 keep several balloons from bobbing
		// in step.
		animation [animation.clip.name].normalizedTime = Random.value;
		animation [animation.clip.name].speed = Random.Range(0.8f, 1.2f);
		animation.Play();
	}
	
    private void PlopBalloon(bool flag)
    {
        if (flag) {
            if (spriteAnim) {
                spriteAnim.PlayDefault();
            }
            if (cargoItem && !cargoItem.isConsumed) {
	            CargoHandler cargoCtrl = cargoItem.GetComponent<CargoHandler>();
	            if (cargoCtrl) {
	                cargoCtrl.Release();
	            }
            }
            // Detaching the cargo stops it from following the balloon's transform.
            if (cargoItem) cargoItem.transform.parent = transform.parent;
        }
        else {
            if (spriteAnim) {
                spriteAnim.PlayDefault();
                spriteAnim.Stop();
            }
            renderer.enabled = true;
        }
    }
    
    public void OnCargoReleased()
    {
        animation.Stop();
        if (rigidbody == null) {
            gameObject.AddComponent<Rigidbody>();
            gameObject.AddComponent<ConstantForce>();
            // A new Rigidbody has mass 1, so with gravity 9.81 the upward force is about 11.8.
            // That leaves a net rise of about 0.2 g.
            gameObject.constantForce.force = -Physics.gravity * 1.2f; // Slightly slower than the bird catched by this cargo item
        }
        noCargo = true;
        // The checker keeps looping while noCargo stays true.
        StartCoroutine(VerticalPositionChecker());
    }
    
	private void OnPlopAnimDone()
	{
		renderer.enabled = false;
		animation.Stop();
		animation.Rewind();
	}
    
    private IEnumerator VerticalPositionChecker()
	{
	    while (noCargo) {
	        Vector3 pos = transform.position;
            if (pos.y > gameCtrl.worldCeiling) {
                Destroy(GetComponent<ConstantForce>());
	            Destroy(rigidbody);
	            // The collider is also turned off, so the balloon no longer takes part in
	            // collisions. Clearing noCargo ends the checker loop.
	            renderer.enabled = collider.enabled = false;
                noCargo = false;
            }
	        yield return new WaitForSeconds(verticalPositionCheckIntervall);
	    }
	}

}
