/*
 * Describes a pickup with its class, value and score, and handles it being taken. Consume hides or
 * restores the item: it switches the collider at once, and either the renderer or, when set,
 * ConsumeDelegate takes the flag. It also tells a parent holding the item as cargo to release it.
 * ConsumeDelayed and TimedColliderOff use coroutines to consume after a delay or to turn the
 * collider off for a time.
 */
using System.Collections;
using UnityEngine;

public class ItemHandler : MonoBehaviour
{
	public int editorItemTypeIndex = -1;
	public enum pickupClassTag { None, Coin, Rescue, Treasure };
	public pickupClassTag pickupClass = 0;

	public float value = 0f; 	
	public int scoreValue = 0;
	public bool isConsumeable = false;
	public bool perGameItem = true;
	public bool selfAnimated = false;

	public AudioClip	hitSound;

	public delegate void ConsumeDelegateType(bool flag);
	public ConsumeDelegateType ConsumeDelegate = null;

	[HideInInspector]
	public int itemArrayIndex = 0;

	bool _isConsumed = false;
	public bool isConsumed {
		get { return _isConsumed; }
	}

	public void Consume() { Consume(true); }
	/// <summary>
	/// Does nothing unless isConsumeable. Stopping coroutines first cancels a pending delayed
	/// consume or collider restore, so it cannot undo this call later.
	/// </summary>
	public void Consume(bool flag)
	{
		if (isConsumeable)
		{
			StopAllCoroutines();
		
			// toggle collider right away
			if (collider != null) collider.enabled = !flag;

			// and the visual depitction only after we're done with this!
			if (ConsumeDelegate == null)
			{
				if (renderer != null) renderer.enabled = !flag;
			}
			else
			{
				this.ConsumeDelegate(flag);
			}

			// tell parent to release and deattach transport slots (from coins)
			if (flag == true)
			{	
				CargoHandler cargoH = this.GetComponent<CargoHandler>();
				if(cargoH != null && this.transform.parent != null)
					this.transform.parent.gameObject.SendMessage("OnCargoReleased", SendMessageOptions.DontRequireReceiver);
			}
		
			_isConsumed = flag;
		}
	}

	public void ConsumeDelayed(float delay) {
		StartCoroutine(ConsumeGrace(delay));
	}
	
	public void TimedColliderOff(float delay) {
		StartCoroutine(ColliderOffGrace(delay));
	}
	
	private IEnumerator ColliderOffGrace(float delay) {
		if(collider.enabled) {
			collider.enabled = false;
			yield return new WaitForSeconds(delay);
			collider.enabled = true;
		}
	}
	
	private IEnumerator ConsumeGrace(float delay) {
		yield return new WaitForSeconds(delay);
		Consume();
	}
}
