/*
 * Runs a sprite-animated character that swings a club at a launched object. Prepare plays the
 * prepare clip and arms the character. ClubSwing then takes the object and plays the swing, but
 * only while armed. OnClubHitCheck compares the object's height to a hit height, grades the hit
 * with a sound, and reports a signed result to the game controller. Reset clears the object after
 * a swing.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(exSpriteAnimation))]
public class YetiHandler : MonoBehaviour
{
    /// <summary>
    /// Each value indexes spriteAnim.animations, so the clips must be listed as Idle, Prepare,
    /// ClubSwing; Default reuses Idle's index.
    /// </summary>
    public enum animTag
    {
        Idle,
        Prepare,
        ClubSwing,
        Default = Idle,
    }

    /// <summary>
    /// Each value indexes the sounds array, which therefore needs at least six clips in this order.
    /// </summary>
    public enum soundTags
    {
        Prepare,
        ClubSwing,
        Missed,
        HitBad,
        HitOk,
        HitPerfect,
    }

    public Transform hitPoint;
    public AudioClip[] sounds;
    public float hitForce = 1.1f;
    /// <summary>
    /// The result falls linearly from 1 at zero offset to 0 at this offset; an offset of 0.04 gives
    /// 1 - 0.04/0.08 = 0.5.
    /// </summary>
    public float hitRangeHalf = 0.08f;
    /// <summary>
    /// A hit is scored PERFECT when the result is above the first entry, so the entries work as
    /// descending cut-offs: PERFECT above 0.3, OKAY above 0.2, PRETTY BAD above 0.1.
    /// </summary>
    public float[] hitThresholds = new float[] { 0.3f, 0.2f, 0.1f };
    public float launchRandom = 10.0f;
    public float clubSwingDelay = 0.01f;

    GameController gameCtrl;
    exSpriteAnimation spriteAnim;
    float hitHeight;
    GameObject ammo;
    /// <summary>
    /// Set by Prepare and cleared by ClubSwing, so each swing needs a fresh Prepare.
    /// </summary>
    bool _ready;
    float _lastHitResult;
    bool delayedClubSwingPending;

    void Start()
    {
        gameCtrl = GameController.instance;
        spriteAnim = GetComponent<exSpriteAnimation>();

        if (hitPoint)
        {
            hitHeight = hitPoint.position.y;
        }
        else
        {
            hitHeight = transform.position.y;
        }

        PlayAnimationClip(animTag.Default);
    }

    public bool ready
    {
        get { return _ready; }
    }

    public void PlayAnimationClip(int idx)
    {
        spriteAnim.Play(spriteAnim.animations[idx].name);
    }

    public void PlayAnimationClip(animTag tag)
    {
        spriteAnim.Play(spriteAnim.animations[(int)tag].name);
    }

    void NOTUSED_OnYetiClubSwing()
    {
        if (ammo)
        {
            ammo.SetActive(true);

            ammo.transform.Rotate(new Vector3(0, 0, Random.Range(-launchRandom, -5)));

            ammo.rigidbody.AddForce(
                ammo.transform.right * hitForce, ForceMode.Impulse);
        }
    }

    void OnClubHitCheck()
    {
        string announce = "Missed !";
        int soundIdx = (int)soundTags.Missed;

        // Without a hit point the height taken at Start stays. This requires ammo to be set.
        if (hitPoint) hitHeight = hitPoint.position.y;
        // Positive when the object is above the hit height, negative when below.
        float delta = ammo.transform.position.y - hitHeight;

        _lastHitResult = 0;

        if (delta == 0)
        {
            _lastHitResult = 1;
        }
        else
        {
            // Outside the window the result stays 0, which falls through to the missed sound.
            if (Mathf.Abs(delta) <= hitRangeHalf)
            {
                // With delta -0.06, the result is 1 - 0.06/0.08 = 0.25. That is above 0.2 but not
                // 0.3, so it scores OKAY.
                _lastHitResult = 1.0f - Mathf.Abs(delta) / hitRangeHalf;
            }
        }

        if (_lastHitResult > hitThresholds[0])
        {
            announce = "PERFECT !";
            audio.PlayOneShot(sounds[(int)soundTags.HitPerfect]);
        }
        else if (_lastHitResult > hitThresholds[1])
        {
            audio.PlayOneShot(sounds[(int)soundTags.HitOk]);
            announce = "OKAY";
        }
        else if (_lastHitResult > hitThresholds[2])
        {
            audio.PlayOneShot(sounds[(int)soundTags.HitBad]);
            announce = "PRETTY BAD";
        }
        else
        {
            audio.PlayOneShot(sounds[soundIdx]);
        }

        // Misses are not reported. The sign gives the side, so the 0.25 above is passed as -0.25.
        if (_lastHitResult > 0)
        {
            gameCtrl.OnYetiClubHit(_lastHitResult *
                Mathf.Sign(delta));
        }
    }

    public void Prepare()
    {
        PlayAnimationClip(animTag.Prepare);
        audio.PlayOneShot(sounds[(int)soundTags.Prepare]);
        _ready = true;
    }

    /// <summary>
    /// The object is kept as ammo for the later hit check.
    /// </summary>
    public void ClubSwing(GameObject pinguObject)
    {
        if (_ready)
        {
            _ready = false;
            ammo = pinguObject;
            PlayAnimationClip(animTag.ClubSwing);
            audio.PlayOneShot(sounds[(int)soundTags.ClubSwing]);
        }
    }

    /// <summary>
    /// Swings and checks the hit after the delay, without testing or clearing _ready.
    /// </summary>
    IEnumerator DelayedClubSwing(float delay)
    {
        delayedClubSwingPending = true;
        yield return new WaitForSeconds(delay);

        PlayAnimationClip(animTag.ClubSwing);
        audio.PlayOneShot(sounds[(int)soundTags.ClubSwing]);

        OnClubHitCheck();
        delayedClubSwingPending = false;
    }

    public void Reset()
    {
        // Only after a swing has consumed _ready are the camera target and ammo dropped.
        if (!_ready && ammo != null)
        {
            gameCtrl.gameCam.followTarget = null;
            ammo = null;
        }

        _lastHitResult = 0;
        PlayAnimationClip(animTag.Default);
    }
}
