/*
 * Shows a result in a speech bubble. The distance setter tints the bubble along a low-mid-high
 * colour scale, writes the value with one decimal and plays one of three sounds. crashText shows
 * text in the low colour. Thresholds are scaled once in Awake when extended mode is on.
 */
using UnityEngine;

public class DistancePostHandler : MonoBehaviour {
	private const float distanceTextSize = 0.18F;
    private const float crashTextSize = 0.13F;

	public AudioClip lowSound;
    public AudioClip midSound;
    public AudioClip highSound;
	
	public Color lowColor = Color.red;
	public Color midColor = Color.yellow;
	public Color highColor = Color.green;
	public float lowValue = 5.0F;
	public float midValue = 400.0F;
	public float highValue = 800.0F;
	public float extendedMultiplier = 2.0F;

    SpriteText label;
    exSprite bubbleSprite;
	GameObject goXText;
	PersistenceHandler eternalFlame;
	
	private void Awake() {
		eternalFlame = PersistenceHandler.instance;
		// With the default multiplier of 2, the thresholds become 10, 800 and 1600.
		if (GameController.instance.extendedGameMode) {
			lowValue *= extendedMultiplier;
			midValue *= extendedMultiplier;
			highValue *= extendedMultiplier;
		}
		
        label = GetComponentInChildren<SpriteText>();
        label.Text = string.Empty;
        bubbleSprite = GetComponent<exSprite>();
	}

    //write words in the speech balloon
    public string crashText {
        set {
            bubbleSprite.color = lowColor;
            label.SetCharacterSize(crashTextSize);
            label.Text = value;
        }
    }

    public float distance {
        set {
            //distance is shown by color... color gradient lowColor
            bubbleSprite.color = (value < midValue) ? Color.Lerp(lowColor, midColor, (value-lowValue)/(midValue-lowValue)) : Color.Lerp(midColor, highColor, (value-midValue)/(highValue-midValue));
            label.SetCharacterSize(distanceTextSize);
            label.Text = value.ToString("F1");
            
            // Sound bands split at the midpoints between thresholds. With defaults, under 202.5
            // plays low, over 600 plays high, and anything else plays mid.
            if (value < (midValue + lowValue)/2) {
                audio.PlayOneShot(lowSound);
            } else if (value > (highValue + midValue)/2) {
                audio.PlayOneShot(highSound);
            } else {
                audio.PlayOneShot(midSound);
			}
			
			// When PersistenceHandler reports not genuine, a GUIText message object is built near
			// the top centre of the viewport. OnDestroy removes it.
			if (eternalFlame != null && !eternalFlame.genuine) {
				goXText = new GameObject("xtext",typeof(GUIText));
				goXText.transform.position = new Vector3(.5F, .9F, 0F);
				GUIText gItext = goXText.GetComponent<GUIText>();
				gItext.text = value.ToString("Please support independent developers\nand buy your own copy of this game!\nThank you!");
				gItext.anchor = TextAnchor.UpperCenter;
				gItext.alignment = TextAlignment.Center;
				// The font scales with screen width, so a 1280 pixel wide screen gets size 64.
				gItext.fontSize = Screen.width / 20;
				gItext.fontStyle = FontStyle.Bold;
			}
			
        }
    }
	
	
	public void OnDestroy() {
		if (goXText != null) {
			Destroy(goXText);
		}
	}

}
