// Stand-in for EZ GUI's panels: EZTransition, UIPanelBase, UIPanel, UIInteractivePanel and
// UIPanelManager. Transitions take no time: they end as they start, so nothing is ever
// transitioning, but their end delegates run in EZ GUI's order (bring-in: activate, end delegates,
// value-changed delegates; dismiss: end delegates, deactivate).
using System;
using System.Collections.Generic;
using UnityEngine;

public class EZTransition
{
	public delegate void OnTransitionEndDelegate(EZTransition transition);

	OnTransitionEndDelegate endDelegates;

	public void AddTransitionEndDelegate(OnTransitionEndDelegate del) { endDelegates += del; }

	internal void End()
	{
		if (endDelegates != null) endDelegates(this);
	}
}

public class UIPanelBase : MonoBehaviour, IUIObject
{
	public delegate void TransitionCompleteDelegate(UIPanelBase panel, EZTransition trans);

	[NonSerialized] EZTransition[] transitions;
	[NonSerialized] EZValueChangedDelegate changeDelegates;
	[NonSerialized] List<TransitionCompleteDelegate> tempDelegates;

	public bool active { get { return gameObject.activeInHierarchy; } }

	// Transitions end at once.
	public bool IsTransitioning { get { return false; } }

	public EZTransition GetTransition(UIPanelManager.SHOW_MODE mode)
	{
		if (transitions == null)
		{
			transitions = new EZTransition[Enum.GetValues(typeof(UIPanelManager.SHOW_MODE)).Length];
			for (int i = 0; i < transitions.Length; i++) transitions[i] = new EZTransition();
		}
		return transitions[(int)mode];
	}

	public void AddValueChangedDelegate(EZValueChangedDelegate del) { changeDelegates += del; }

	// Runs once, at the end of the next transition.
	public void AddTempTransitionDelegate(TransitionCompleteDelegate del)
	{
		if (tempDelegates == null) tempDelegates = new List<TransitionCompleteDelegate>();
		tempDelegates.Add(del);
	}

	public void BringIn() { StartTransition(UIPanelManager.SHOW_MODE.BRING_IN); }
	public void Dismiss() { StartTransition(UIPanelManager.SHOW_MODE.DISMISS); }

	// BRING_IN activates the panel; every other mode takes it away.
	internal void StartTransition(UIPanelManager.SHOW_MODE mode)
	{
		bool bringIn = mode == UIPanelManager.SHOW_MODE.BRING_IN;
		if (bringIn) gameObject.SetActive(true);
		EndTransition(GetTransition(mode));
		if (bringIn)
		{
			if (changeDelegates != null) changeDelegates(this);
		}
		else gameObject.SetActive(false);
	}

	protected void EndTransition(EZTransition trans)
	{
		trans.End();
		if (tempDelegates == null || tempDelegates.Count == 0) return;
		TransitionCompleteDelegate[] once = tempDelegates.ToArray();
		tempDelegates.Clear();
		foreach (TransitionCompleteDelegate d in once) d(this, trans);
	}
}

public class UIPanel : UIPanelBase
{
}

// Reveal and Hide run the bring-in and dismiss transitions without changing the object's
// active state (the music player's fades).
public class UIInteractivePanel : UIPanelBase
{
	public void Reveal() { EndTransition(GetTransition(UIPanelManager.SHOW_MODE.BRING_IN)); }
	public void Hide() { EndTransition(GetTransition(UIPanelManager.SHOW_MODE.DISMISS)); }
}

public class UIPanelManager : MonoBehaviour
{
	public enum SHOW_MODE { BRING_IN, DISMISS, BACK_POP, NEXT_PUSH }

	public UIPanelBase initialPanel;	// brought in at Start when nothing is current yet

	[NonSerialized] UIPanelBase current;
	[NonSerialized] List<UIPanelBase> history;

	public UIPanelBase CurrentPanel { get { return current; } }

	// Transitions end at once, so no panel is ever moving.
	public int TransitioningPanelCount
	{
		get
		{
			int n = 0;
			foreach (UIPanelBase p in Panels()) if (p.IsTransitioning) n++;
			return n;
		}
	}

	// The panels under this manager in hierarchy order, not those of panels or managers below them.
	List<UIPanelBase> Panels()
	{
		List<UIPanelBase> list = new List<UIPanelBase>();
		Collect(transform, list);
		return list;
	}

	static void Collect(Transform t, List<UIPanelBase> list)
	{
		foreach (Transform c in t)
		{
			UIPanelBase p = c.GetComponent<UIPanelBase>();
			if (p != null) list.Add(p);
			else if (c.GetComponent<UIPanelManager>() == null) Collect(c, list);
		}
	}

	List<UIPanelBase> History()
	{
		if (history == null) history = new List<UIPanelBase>();
		history.RemoveAll(p => p == null);
		return history;
	}

	void Start()
	{
		if (current == null && initialPanel != null) BringIn(initialPanel);
		foreach (UIPanelBase p in Panels())
			if (p != current) p.gameObject.SetActive(false);
	}

	// A panel already in the history is a move back to it (BACK_POP), any other a move
	// forward (the current panel is pushed, NEXT_PUSH).
	public void BringIn(UIPanelBase panel)
	{
		if (panel == null) return;
		if (panel == current) { panel.StartTransition(SHOW_MODE.BRING_IN); return; }
		List<UIPanelBase> h = History();
		int i = h.FindIndex(p => ReferenceEquals(p, panel));
		if (i >= 0) h.RemoveRange(i, h.Count - i);
		else if (current != null) h.Add(current);
		Switch(panel, i >= 0 ? SHOW_MODE.BACK_POP : SHOW_MODE.NEXT_PUSH);
	}

	public void BringIn(int panelIndex)
	{
		List<UIPanelBase> panels = Panels();
		if (panelIndex >= 0 && panelIndex < panels.Count) BringIn(panels[panelIndex]);
	}

	public void BringInImmediate(string panelName)
	{
		UIPanelBase panel = Panels().Find(p => p.name == panelName);
		if (panel == null) Debug.LogWarning(name + ": no panel named " + panelName);
		else BringIn(panel);
	}

	public void Dismiss()
	{
		UIPanelBase old = current;
		current = null;
		if (old != null) old.StartTransition(SHOW_MODE.DISMISS);
	}

	public void MoveForward()
	{
		List<UIPanelBase> panels = Panels();
		int i = panels.FindIndex(p => ReferenceEquals(p, current));
		if (i + 1 < panels.Count) BringIn(panels[i + 1]);
	}

	public void MoveBack()
	{
		List<UIPanelBase> h = History();
		if (h.Count > 0)
		{
			UIPanelBase prev = h[h.Count - 1];
			h.RemoveAt(h.Count - 1);
			Switch(prev, SHOW_MODE.BACK_POP);
			return;
		}
		List<UIPanelBase> panels = Panels();
		int i = panels.FindIndex(p => ReferenceEquals(p, current));
		if (i > 0) Switch(panels[i - 1], SHOW_MODE.BACK_POP);
	}

	void Switch(UIPanelBase panel, SHOW_MODE leaveMode)
	{
		UIPanelBase old = current;
		current = panel;
		if (old != null) old.StartTransition(leaveMode);
		panel.StartTransition(SHOW_MODE.BRING_IN);
	}
}
