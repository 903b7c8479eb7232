// Stand-in for EZ GUI's sprites and controls: SpriteText, SimpleSprite, AutoSpriteControlBase,
// UIButton, UIRadioBtn, UIStateToggleBtn, UITextField, UIProgressBar. Nothing draws: text, colour,
// size and hidden are plain state. Presses come through UIManager.Press.
using System;
using System.Reflection;
using UnityEngine;

public class SpriteText : MonoBehaviour
{
	public string text = "";
	public Color color = Color.white;
	public float characterSize = 1f;
	public bool hidden;

	public string Text { get { return text; } set { text = value; } }
	public Color Color { get { return color; } }
	public void SetColor(Color c) { color = c; }
	public void SetCharacterSize(float size) { characterSize = size; }
	public void Hide(bool tf) { hidden = tf; }
	public bool IsHidden() { return hidden; }
}

/// <summary>
/// An empty body in this stub; EZ GUI's SimpleSprite draws a sprite and has size, colour and hide
/// methods, none of which exist here.
/// </summary>
public class SimpleSprite : MonoBehaviour
{
}

public class AutoSpriteControlBase : MonoBehaviour, IUIObject
{
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";
	public bool controlIsEnabled = true;
	public string text = "";		// the text when the control has no SpriteText
	public bool hidden;
	[SerializeField] SpriteText _spriteText;

	// The control's text object: as set, else the first SpriteText on its object or below.
	public SpriteText spriteText
	{
		get
		{
			if (_spriteText == null)
			{
				_spriteText = GetComponent<SpriteText>();
				if (_spriteText == null)
				{
					SpriteText[] all = GetComponentsInChildren<SpriteText>(true);
					if (all.Length > 0) _spriteText = all[0];
				}
			}
			return _spriteText;
		}
		set { _spriteText = value; }
	}

	public string Text
	{
		get { SpriteText st = spriteText; return st != null ? st.Text : text; }
		set { text = value; SpriteText st = spriteText; if (st != null) st.Text = value; }
	}

	public void Hide(bool tf)
	{
		hidden = tf;
		SpriteText st = spriteText;
		if (st != null) st.Hide(tf);
	}

	public bool IsHidden() { return hidden; }

	internal virtual bool IsPressable { get { return false; } }

	// A press: sound, own state change, then methodToInvoke.
	internal virtual void OnPress(UIManager ui) { }

	protected static void PlaySound(AudioSource s)
	{
		if (s != null && s.clip != null) s.PlayOneShot(s.clip);
	}

	// Calls methodToInvoke (no arguments, any visibility) on scriptWithMethodToInvoke only.
	protected void InvokeMethod()
	{
		MonoBehaviour script = scriptWithMethodToInvoke;
		if (script == null || string.IsNullOrEmpty(methodToInvoke)) return;
		MethodInfo m = null;
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		for (Type t = script.GetType(); t != null && m == null; t = t.BaseType)
			m = t.GetMethod(methodToInvoke, flags, null, Type.EmptyTypes, null);
		if (m == null)
		{
			Debug.LogError(name + ": " + script.GetType().Name + " has no method " + methodToInvoke);
			return;
		}
		try { m.Invoke(script, null); }
		catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
	}
}

public class UIButton : AutoSpriteControlBase
{
	public AudioSource soundOnClick;

	internal override bool IsPressable { get { return true; } }
	internal override void OnPress(UIManager ui) { PlaySound(soundOnClick); InvokeMethod(); }
}

public class UIRadioBtn : AutoSpriteControlBase
{
	public AudioSource soundToPlay;

	internal override bool IsPressable { get { return true; } }
	internal override void OnPress(UIManager ui) { PlaySound(soundToPlay); InvokeMethod(); }
}

public class UIStateToggleBtn : AutoSpriteControlBase
{
	public AudioSource soundToPlay;
	public string[] stateNames = new string[0];	// one per state, set by the host
	public int state;

	public int StateNum { get { return state; } }
	public string StateName { get { return state < stateNames.Length ? stateNames[state] : ""; } }

	public void SetToggleState(int s)
	{
		if (s >= 0 && s < stateNames.Length) state = s;
	}

	public void SetToggleState(string stateName)
	{
		int i = Array.IndexOf(stateNames, stateName);
		if (i < 0) Debug.LogWarning(name + ": no toggle state " + stateName);
		else state = i;
	}

	internal override bool IsPressable { get { return true; } }

	internal override void OnPress(UIManager ui)
	{
		PlaySound(soundToPlay);
		if (stateNames.Length > 0) state = (state + 1) % stateNames.Length;
		InvokeMethod();
	}
}

public class UITextField : AutoSpriteControlBase
{
	public delegate void FocusDelegate(UITextField field);

	[NonSerialized] FocusDelegate focusDelegates;

	public void AddFocusDelegate(FocusDelegate del) { focusDelegates += del; }

	internal void GotFocus()
	{
		if (focusDelegates == null) return;
		try { focusDelegates(this); }
		catch (Exception e) { Debug.LogException(e); }
	}

	internal override bool IsPressable { get { return true; } }
	internal override void OnPress(UIManager ui) { ui.FocusObject = this; }

	// Typed text committed: it becomes the text and methodToInvoke is called.
	internal void Commit(string typed)
	{
		Text = typed;
		InvokeMethod();
	}
}

/// <summary>
/// Empty in this stub, so it holds no fill value; EZ GUI's UIProgressBar has a Value that sets how
/// full the bar is drawn.
/// </summary>
public class UIProgressBar : AutoSpriteControlBase
{
}
