/*
 * Relays animation events to the PinguHandler on the parent object, because animation events only
 * reach scripts on the animated object itself. Awake throws if the parent has no PinguHandler.
 */
using UnityEngine;

public class PinguAnimEventHandler : MonoBehaviour {

  PinguHandler pinguCtrl;
  
  public void Awake() {
    pinguCtrl=transform.parent.GetComponent<PinguHandler>();
    if(pinguCtrl==null) {
      throw new System.Exception("PinguAnimEventHandler: requires PinguHandler on parent node");
    }
  }


  public void OnReadyAnimDone() {
    pinguCtrl.OnReadyAnimDone();
  }

  public void OnJumpOffAnimDone() {
    pinguCtrl.OnJumpOffAnimDone();
  }

}
