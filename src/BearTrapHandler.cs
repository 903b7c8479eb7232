/*
 * Registers SnapTrap as the ItemHandler's consume callback. A true flag plays the sprite and child
 * animations of the trap snapping. A false flag rewinds and stops both to reset the trap, and
 * either animation may be absent.
 */
using UnityEngine;

[RequireComponent (typeof (ItemHandler))]

public class BearTrapHandler : MonoBehaviour
{
    private GameController gameCtrl;
    private ItemHandler itemCtrl;
    private Animation anim;
    private exSpriteAnimation spriteAnim;
    
    private void Start()
    {
        gameCtrl = GameController.instance;
        itemCtrl = GetComponent<ItemHandler>();
        anim = GetComponentInChildren<Animation>();
        spriteAnim = GetComponent<exSpriteAnimation>();
        itemCtrl.ConsumeDelegate = new ItemHandler.ConsumeDelegateType(SnapTrap);
    }
    
    private void SnapTrap(bool flag)
    {
        if (flag) {
            if (spriteAnim) {
                spriteAnim.PlayDefault();
            }
            if (anim) {
                anim.Play();
            }
        } else {
            if (anim) {
                anim.Rewind();
                anim.Stop();
            }
            if (spriteAnim) {
                spriteAnim.PlayDefault();
                spriteAnim.Stop();
            }
        }
    }
}
