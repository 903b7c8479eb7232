// Stand-in for ex2D's exSpriteAnimClip and exSpriteAnimation: no frames are drawn; a clip is a name,
// a length, a wrap mode and events, and the player advances by Time.deltaTime, sending each event's
// method by SendMessage to its object when play passes the event's time.
using System.Collections.Generic;
using UnityEngine;

public class exSpriteAnimClip : Object
{
	public float length;
	public WrapMode wrapMode = WrapMode.Once;
	public List<EventInfo> events = new List<EventInfo>();

	[System.Serializable]
	public class EventInfo
	{
		public enum ParamType { NONE, STRING, FLOAT, INT }
		public float time;
		public string methodName;
		public ParamType paramType = ParamType.NONE;
		public string stringParam;
		public float floatParam;
		public int intParam;

		internal object Argument {
			get {
				switch (paramType) {
					case ParamType.STRING: return stringParam;
					case ParamType.FLOAT: return floatParam;
					case ParamType.INT: return intParam;
					default: return null;
				}
			}
		}
	}
}

public class exSpriteAnimation : MonoBehaviour
{
	public List<exSpriteAnimClip> animations = new List<exSpriteAnimClip>();
	public exSpriteAnimClip defaultAnimation;
	public bool playAutomatically;

	[System.NonSerialized] exSpriteAnimClip _current;
	[System.NonSerialized] bool _playing;
	[System.NonSerialized] float _time;
	[System.NonSerialized] bool _fresh;
	[System.NonSerialized] int _generation;

	public bool isPlaying { get { return _playing; } }

	// Host-facing: the clip shown (playing, or stopped on), or null.
	public string currentClipName { get { return _current != null ? _current.name : null; } }

	void Awake()
	{
		if (playAutomatically && defaultAnimation != null) Play(defaultAnimation.name);
	}

	// Plays the named clip from its start.
	public void Play(string name)
	{
		exSpriteAnimClip clip = null;
		foreach (exSpriteAnimClip c in animations) if (c != null && c.name == name) { clip = c; break; }
		_generation++;
		if (clip == null) return;
		_current = clip;
		_playing = true;
		_time = 0f;
		_fresh = true;
	}

	public void PlayDefault()
	{
		if (defaultAnimation != null) Play(defaultAnimation.name);
	}

	// Stops where it is; the current clip stays shown.
	public void Stop()
	{
		_playing = false;
		_generation++;
	}

	internal override void EngineUpdate()
	{
		if (!enabled || !_playing || _current == null) return;
		exSpriteAnimClip clip = _current;
		int gen = _generation;
		float t = _time;
		bool fresh = _fresh;
		bool playing = AnimTimeline.Advance(ref t, ref fresh, Time.deltaTime, clip.length, clip.wrapMode,
			(from, to, incl) => {
				foreach (exSpriteAnimClip.EventInfo e in clip.events.ToArray()) {
					if (!AnimTimeline.InSpan(e.time, from, to, incl)) continue;
					gameObject.SendMessage(e.methodName, e.Argument, SendMessageOptions.RequireReceiver);
					if (gen != _generation || this == null) return false;
				}
				return true;
			});
		if (gen != _generation || this == null) return;	// an event played another clip or stopped
		_time = t;
		_fresh = fresh;
		if (!playing) _playing = false;	// a Once clip ends on its last frame
	}
}
