// Stand-in for EZ GUI's UIManager (the input dispatcher of the GUI), its camera settings,
// POINTER_INFO and the IUIObject interface. Input comes from the host: Tap() on empty screen,
// Press(go) on a control, Type(text) into the focused text field.
using System;
using System.Collections.Generic;
using UnityEngine;

// Panels and controls are IUIObjects.
public interface IUIObject
{
	GameObject gameObject { get; }
	Transform transform { get; }
	string name { get; }
}

public delegate void EZValueChangedDelegate(IUIObject obj);

public struct POINTER_INFO
{
	public enum INPUT_EVENT { NO_CHANGE, TAP }

	public INPUT_EVENT evt;
	public IUIObject targetObj;		// the control hit, null for empty screen
}

[Serializable]
public class EZCameraSettings
{
	public Camera camera;
}

public class UIManager : MonoBehaviour
{
	public delegate void PointerInfoDelegate(POINTER_INFO ptr);

	public EZCameraSettings[] uiCameras = new EZCameraSettings[0];
	public Transform lastPressedTransform;

	static UIManager _instance;
	[NonSerialized] List<PointerInfoDelegate> listeners;
	[NonSerialized] IUIObject focusObj;

	public static UIManager instance
	{
		get
		{
			if (_instance == null) _instance = FindObjectOfType(typeof(UIManager)) as UIManager;
			return _instance;
		}
	}

	void Awake()
	{
		_instance = this;
	}

	// Setting a text field as focus runs its focus delegates.
	public IUIObject FocusObject
	{
		get
		{
			UnityEngine.Object o = focusObj as UnityEngine.Object;
			if (focusObj != null && o == null) focusObj = null;	// destroyed
			return focusObj;
		}
		set
		{
			if (ReferenceEquals(value, FocusObject)) return;
			focusObj = value;
			UITextField tf = value as UITextField;
			if (tf != null) tf.GotFocus();
		}
	}

	public void AddMouseTouchPtrListener(PointerInfoDelegate del)
	{
		if (listeners == null) listeners = new List<PointerInfoDelegate>();
		listeners.Add(del);
	}

	void NotifyPointer(IUIObject target)
	{
		if (listeners == null) return;
		POINTER_INFO ptr = new POINTER_INFO();
		ptr.evt = POINTER_INFO.INPUT_EVENT.TAP;
		ptr.targetObj = target;
		listeners.RemoveAll(d => d.Target is UnityEngine.Object o && o == null);
		foreach (PointerInfoDelegate d in listeners.ToArray())
		{
			try { d(ptr); }
			catch (Exception e) { Debug.LogException(e); }
		}
	}

	// Host: a tap on empty screen. The focused text field loses focus.
	public void Tap()
	{
		FocusObject = null;
		NotifyPointer(null);
	}

	// Host: a press on the active, enabled, shown control of go. False if there is none.
	public bool Press(GameObject go)
	{
		if (go == null || !go.activeInHierarchy) return false;
		AutoSpriteControlBase c = go.GetComponent<AutoSpriteControlBase>();
		if (c == null || !c.enabled || !c.controlIsEnabled || c.IsHidden() || !c.IsPressable) return false;
		FocusObject = null;
		lastPressedTransform = c.transform;
		c.OnPress(this);
		NotifyPointer(c);
		return true;
	}

	// Host: text typed into the focused field and committed. False if no field has focus.
	public bool Type(string text)
	{
		UITextField tf = FocusObject as UITextField;
		if (tf == null || !tf.gameObject.activeInHierarchy) return false;
		FocusObject = null;
		tf.Commit(text);
		return true;
	}
}
