/*
 * Writes the smoothed frame rate, the platform and whether Escape is held into the attached
 * GUIText. A coroutine does this refreshRate times per second, and Awake starts it only if showFps
 * is set then.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FPSCounter : MonoBehaviour {
	
	private float fps;
	private float fixedFps;
	public bool  showFps = true;
	public int refreshRate = 2;
	
	private void Awake() {
		fixedFps = 1/Time.fixedDeltaTime;
		
		if (showFps) {
			StartCoroutine(UIUpdater());
		}
	}

	private void Update() {
		fps = 1/Time.smoothDeltaTime;
	}

	private void DEACTIVATED_FixedUpdate() {
		fixedFps = 1/Time.deltaTime;
	}
	
	private IEnumerator UIUpdater() {
		while(enabled)
		{
			// A refreshRate of 2 refreshes every 0.5 seconds.
			yield return new WaitForSeconds(1F/refreshRate);
			guiText.text = string.Format("{0,2:00.00}",fps) + "\n" + Application.platform + "\nBack: " + Input.GetKey(KeyCode.Escape);
		}
	}
}
