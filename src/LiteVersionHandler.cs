/*
 * Marks a build as full or lite and, in a lite build, sets a banner text and disables the listed
 * full-version controls. PersistenceHandler reads isFullVersion and liteLevelCountLimit from it.
 */
using UnityEngine;

public class LiteVersionHandler : MonoBehaviour {
  const string LiteVersionBannerText = "\nTAB FOR FULL\nVERSION!";
  
  public SpriteText bannerSpriteText;
  public AutoSpriteControlBase[] fullVersionControls;
  
  public bool isFullVersion=true;
  public int liteLevelCountLimit=2;
  
  /// <summary>
  /// This flag is never changed here, so a full build always destroys this object in Awake.
  /// </summary>
  bool disableInFullVersion=true;

  // Use this for initialization
  void Awake () {
  
    if(this.isFullVersion && disableInFullVersion) {
      Destroy(gameObject);
      return;    
    }
    
    // set banner text
    if(bannerSpriteText!=null) {
      bannerSpriteText.Text=LiteVersionBannerText;
    }
  }
  
  void Start () {

    // The lite check reads PersistenceHandler's flag, not this component's own isFullVersion.
    if(PersistenceHandler.instance.isLiteVersion && gameObject!=null) {
      foreach(AutoSpriteControlBase asb in fullVersionControls) {
        asb.controlIsEnabled=false;
      }
    }    
  }
}
