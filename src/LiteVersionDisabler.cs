/*
 * Removes its own game object at wake-up unless the persisted state marks a lite build.
 */
using UnityEngine;

public class LiteVersionDisabler : MonoBehaviour {

  void Awake () {
    if(!PersistenceHandler.instance.isLiteVersion) {
      Destroy(gameObject);
    }
  }
}
