/*
 * Switches a cage between its closed and opened objects. Start checks the setup and finds the item
 * handler on the closed cage, a child Animation and a sprite animation. It registers OpenCage as
 * the item's consume delegate and then resets. Reset closes the cage, calls Consume(false) on
 * every item under the closed cage and starts the rope animation at a random point.
 */
using UnityEngine;

public class PinguCageHandler : MonoBehaviour {

  public GameObject cageClosed;
  public GameObject cageOpened;
	public AudioClip cageOpenSound;
  	  
  GameController gameCtrl;
  ItemHandler itemCtrl;
  exSpriteAnimation pinguSpriteAnim;
  Animation ropeAnimation;
    
  void Start() {
    
    if(cageClosed==null || cageOpened==null || cageOpenSound==null) {
      throw new System.Exception(" PinguCageHandler: cage objects not set up correctly...");    
    }
    
    gameCtrl=GameController.instance;
    
    itemCtrl=cageClosed.GetComponent<ItemHandler>();
    ropeAnimation=GetComponentInChildren<Animation>();
        
    // register the cage open event...
    itemCtrl.ConsumeDelegate=OpenCage;
    
    pinguSpriteAnim=GetComponentInChildren<exSpriteAnimation>();
    
    Reset();

  }
  
  // reset method used in level restarts...
  public void Reset() {
  
    // Shows the closed cage, hides the opened one and restarts the default sprite animation.
    OpenCage(false);
    
    foreach(ItemHandler ih in cageClosed.GetComponentsInChildren<ItemHandler>()) {
      ih.Consume(false);
    }
    
    if(ropeAnimation) {
      // Random.value lies between 0 and 1, so the rope clip starts at a random point in its cycle;
      // 0.5 is halfway through.
      ropeAnimation[ropeAnimation.clip.name].normalizedTime=Random.value;
    }
  
  }
  
  // cage open method 
  private void OpenCage(bool flag) {   
    if(flag) {
      cageOpened.SetActive(true); 
      cageClosed.SetActive(false);

      // stop bouncing
      if(pinguSpriteAnim) {
        pinguSpriteAnim.Stop();
      }

			// play sound
			gameCtrl.pinguCtrl.audio.PlayOneShot(cageOpenSound);
			
    } else {
      cageClosed.SetActive(true); 
      cageOpened.SetActive(false);
      
      // reset bouncing...
      if(pinguSpriteAnim) {
        pinguSpriteAnim.PlayDefault();
      }
      
    }    
    
  }

}
