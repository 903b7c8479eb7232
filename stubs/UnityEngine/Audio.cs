// Stand-in for UnityEngine.AudioClip and AudioSource: no sound device, only the playback state.
// A source plays for its clip's length (when > 0) of unscaled time, times its pitch, unless it loops.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length;	// seconds; 0 = unknown (then a non-looping play lasts until Stop)
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool playOnAwake = true;
		public bool mute;

		[System.NonSerialized] bool _playing;
		[System.NonSerialized] bool _paused;
		[System.NonSerialized] float _time;
		[System.NonSerialized] float _lastRealtime;
		[System.NonSerialized] int _lastFrame = -10;
		[System.NonSerialized] string _lastOneShot;

		public bool isPlaying { get { return _playing && !_paused; } }

		// Host-facing: the clip of the last PlayOneShot.
		public string lastOneShot { get { return _lastOneShot; } }

		internal override void EngineAwake()
		{
			if (playOnAwake && clip != null) Play();
		}

		public void Play()
		{
			if (_playing && _paused) { _paused = false; return; }	// resumes a paused clip
			if (clip == null) return;
			_playing = true;
			_paused = false;
			_time = 0f;
		}

		public void Stop()
		{
			_playing = _paused = false;
			_time = 0f;
		}

		public void Pause()
		{
			if (_playing) _paused = true;
		}

		public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
		{
			if (clip == null) return;
			_lastOneShot = clip.name;
		}

		internal override void EngineUpdate()
		{
			// unscaled time since this source's update in the previous frame (0 after a gap)
			float now = Time.realtimeSinceStartup;
			float dt = Time.frameCount == _lastFrame + 1 ? now - _lastRealtime : 0f;
			_lastRealtime = now;
			_lastFrame = Time.frameCount;
			if (!enabled) return;
			if (!_playing || _paused || clip == null) return;
			_time += dt * System.Math.Abs(pitch);
			if (clip.length > 0f && _time >= clip.length) {
				if (loop) _time %= clip.length;
				else Stop();
			}
		}
	}
}
