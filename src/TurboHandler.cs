using UnityEngine;
using System.Collections;

/// <summary>
/// The engine of a turbo bird: while it burns, the catched bird gets turboSpeedPush; it stops by
/// itself after burnTime or when StopEngine is called, and then tells the bird OnTurboStopped.
/// </summary>
public class TurboHandler : MonoBehaviour
{
	public float turboSpeedPush = 0.5f;		// speed added per second to the bird while burning
	public float burnTime = 4f;				// seconds the engine burns
	
	private BirdCatchedHandler bird;
	private bool burning = false;
	
	public void StartEngine(BirdCatchedHandler catchedBird) {
		StopAllCoroutines();
		bird = catchedBird;
		burning = true;
		StartCoroutine(Burn());
	}
	
	public void StopEngine() {
		if(burning) {
			StopAllCoroutines();
			EngineStopped();
		}
	}
	
	private IEnumerator Burn() {
		yield return new WaitForSeconds(burnTime);
		EngineStopped();
	}
	
	private void EngineStopped() {
		burning = false;
		BirdCatchedHandler b = bird;
		bird = null;
		if(b != null) b.OnTurboStopped();
	}
}
