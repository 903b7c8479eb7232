// Stand-in for Unity's legacy animation system (Animation, AnimationState, AnimationClip,
// AnimationEvent, WrapMode). No curves: a clip is a length, a wrap mode and events; a playing state
// advances by Time.deltaTime * speed each frame and sends the events that play passes.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public class AnimationEvent
	{
		public float time;
		public string functionName;
		public float floatParameter;
		public int intParameter;
		public string stringParameter;
	}

	public class AnimationClip : Object
	{
		public float length;
		public WrapMode wrapMode = WrapMode.Default;
		List<AnimationEvent> _events = new List<AnimationEvent>();

		public AnimationEvent[] events {
			get { return _events.ToArray(); }
			set { _events = new List<AnimationEvent>(value ?? new AnimationEvent[0]); _events.Sort((a, b) => a.time.CompareTo(b.time)); }
		}

		public void AddEvent(AnimationEvent evt)
		{
			_events.Add(evt);
			_events.Sort((a, b) => a.time.CompareTo(b.time));
		}

		internal List<AnimationEvent> EventList { get { return _events; } }
	}

	public class AnimationState
	{
		public string name;
		public AnimationClip clip;
		public float speed = 1f;
		public bool enabled;
		public WrapMode wrapMode;
		float _time;
		internal bool fresh = true;	// events at the current time have not been sent yet

		internal AnimationState(string name, AnimationClip clip)
		{
			this.name = name;
			this.clip = clip;
			wrapMode = clip.wrapMode;
		}

		public float length { get { return clip.length; } }
		public float time { get { return _time; } set { _time = value; fresh = true; } }
		public float normalizedTime {
			get { return length > 0f ? _time / length : 0f; }
			set { time = value * length; }
		}
		internal void SetTime(float t, bool isFresh) { _time = t; fresh = isFresh; }
	}

	// Plays a timeline forward: calls send(from, to, includeFrom) for each span of clip time it covers.
	internal static class AnimTimeline
	{
		// Returns false when a non-looping clip reached its end.
		internal static bool Advance(ref float time, ref bool fresh, float dt, float length, WrapMode mode,
			System.Func<float, float, bool, bool> send)
		{
			// PingPong is treated as Loop here: past the end, time restarts at 0 and runs forward
			// again, whereas Unity plays a PingPong clip backward on every other pass.
			bool loop = mode == WrapMode.Loop || mode == WrapMode.PingPong;
			float end = time + dt;
			if (loop && length > 0f) {
				for (int guard = 0; end > length && guard < 1000; guard++) {
					if (!send(time, length, fresh)) return true;
					time = 0f; fresh = true; end -= length;
				}
				if (end > length) end = end % length;
			} else if (end >= length) {
				if (!send(time, length, fresh)) return true;
				time = length; fresh = false;
				return mode == WrapMode.ClampForever;
			}
			if (!send(time, end, fresh)) return true;
			time = end; fresh = false;
			return true;
		}

		internal static bool InSpan(float t, float from, float to, bool includeFrom)
		{
			return (includeFrom ? t >= from : t > from) && t <= to;
		}
	}

	public class Animation : Behaviour
	{
		public AnimationClip clip;
		public bool playAutomatically = true;
		List<AnimationClip> _clips = new List<AnimationClip>();
		List<string> _names = new List<string>();
		[System.NonSerialized] Dictionary<string, AnimationState> _states;
		[System.NonSerialized] int _generation;	// changes on every Play/Stop

		public void AddClip(AnimationClip clip, string newName)
		{
			_clips.Add(clip);
			_names.Add(newName);
			if (_states != null) _states[newName] = MakeState(newName, clip);
		}

		static AnimationState MakeState(string n, AnimationClip c) { return new AnimationState(n, c); }

		Dictionary<string, AnimationState> States {
			get {
				if (_states == null) {
					_states = new Dictionary<string, AnimationState>();
					for (int i = 0; i < _clips.Count; i++)
						if (_clips[i] != null) _states[_names[i]] = MakeState(_names[i], _clips[i]);
				}
				if (clip != null && !_states.ContainsKey(clip.name)) _states[clip.name] = MakeState(clip.name, clip);
				return _states;
			}
		}

		public AnimationState this[string name] {
			get { AnimationState s; return States.TryGetValue(name, out s) ? s : null; }
		}

		public bool isPlaying {
			get { foreach (AnimationState s in States.Values) if (s.enabled) return true; return false; }
		}

		public bool Play()
		{
			if (clip == null) return false;
			return Play(clip.name);
		}

		// Stops the other states; a state already playing is not rewound.
		public bool Play(string animation)
		{
			AnimationState st = this[animation];
			if (st == null) {
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			bool changed = !st.enabled;
			// Every other enabled state is stopped and rewound, as this stub has no layers;
			// Unity's default Play stops only the states of the same layer.
			foreach (AnimationState s in States.Values)
				if (s != st && s.enabled) { s.enabled = false; s.SetTime(0f, true); changed = true; }
			st.enabled = true;
			if (changed) _generation++;
			return true;
		}

		// Stopping also rewinds.
		public void Stop()
		{
			foreach (AnimationState s in States.Values) { s.enabled = false; s.SetTime(0f, true); }
			_generation++;
		}

		public void Rewind()
		{
			foreach (AnimationState s in States.Values) s.SetTime(0f, true);
		}

		// playAutomatically: the default clip starts when the component wakes.
		internal override void EngineAwake()
		{
			if (playAutomatically && clip != null) Play();
		}

		internal override void EngineUpdate()
		{
			if (!enabled) return;
			foreach (AnimationState s in new List<AnimationState>(States.Values)) {
				if (!s.enabled) continue;
				int gen = _generation;
				float t = s.time;
				bool fresh = s.fresh;
				// A negative speed is clamped to 0 here, so the state freezes; in Unity a negative
				// speed plays the clip backward.
				bool playing = AnimTimeline.Advance(ref t, ref fresh, Time.deltaTime * System.Math.Max(s.speed, 0f),
					s.length, s.wrapMode, (from, to, incl) => SendEvents(s.clip, from, to, incl, gen));
				if (gen != _generation || this == null) continue;	// an event replayed or stopped the animation
				if (playing) s.SetTime(t, fresh);
				else { s.enabled = false; s.SetTime(0f, true); }
			}
		}

		bool SendEvents(AnimationClip c, float from, float to, bool includeFrom, int gen)
		{
			foreach (AnimationEvent e in c.EventList.ToArray()) {
				if (!AnimTimeline.InSpan(e.time, from, to, includeFrom)) continue;
				gameObject.SendMessage(e.functionName, EventArgument(gameObject, e), SendMessageOptions.RequireReceiver);
				if (gen != _generation || this == null) return false;
			}
			return true;
		}

		// As Unity does, the parameter handed over depends on the receiving method's parameter type.
		static object EventArgument(GameObject go, AnimationEvent e)
		{
			foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>()) {
				for (System.Type t = mb.GetType(); t != null; t = t.BaseType) {
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						if (m.Name != e.functionName) continue;
						ParameterInfo[] ps = m.GetParameters();
						if (ps.Length != 1) continue;
						System.Type p = ps[0].ParameterType;
						if (p == typeof(float)) return e.floatParameter;
						if (p == typeof(int)) return e.intParameter;
						if (p == typeof(string)) return e.stringParameter;
						// This stub's AnimationEvent has no objectReferenceParameter, so a
						// receiver whose one parameter is an Object gets no matching argument,
						// unlike Unity, which hands it that reference.
						if (p == typeof(AnimationEvent)) return e;
					}
				}
			}
			return null;
		}
	}
}
