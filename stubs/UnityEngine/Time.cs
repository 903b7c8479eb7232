// Stand-in for UnityEngine.Time, Input and Screen: the clock of the frame loop, the keys and axes
// the host sets, and a fixed screen of 960x640.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float smoothDeltaTime { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		public static int frameCount { get; internal set; }
		public static float fixedDeltaTime = 0.02f;
		public static float timeScale = 1f;

		/// <summary>
		/// realtimeSinceStartup only adds the frame lengths the host passes in, unlike Unity, which
		/// reads the real clock. deltaTime is not capped here, while Unity limits it to
		/// Time.maximumDeltaTime.
		/// </summary>
		internal static void BeginFrame(float frame)
		{
			frameCount++;
			realtimeSinceStartup += frame;
			deltaTime = frame * timeScale;
			time += deltaTime;
			smoothDeltaTime = frameCount == 1 ? deltaTime : smoothDeltaTime + (deltaTime - smoothDeltaTime) * 0.2f;
		}

		internal static void ResetClock()
		{
			time = deltaTime = smoothDeltaTime = realtimeSinceStartup = 0f;
			frameCount = 0;
			fixedDeltaTime = 0.02f;
			timeScale = 1f;
		}
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> pressedOnce = new HashSet<KeyCode>();

		public static Vector3 mousePosition;
		public static Vector3 acceleration;
		public static bool multiTouchEnabled = true;
		public static bool compensateSensors;

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }

		/// <summary>"Horizontal" from the arrow keys or A/D, "Vertical" from the arrow keys or W/S.</summary>
		public static float GetAxis(string axisName)
		{
			// Each key pair gives 0 or 1 at once, so the result is only -1, 0 or 1. Unity's
			// GetAxis instead eases the value toward the keys over a few frames; only GetAxisRaw
			// jumps.
			switch (axisName)
			{
				case "Horizontal": return Axis(KeyCode.RightArrow, KeyCode.D) - Axis(KeyCode.LeftArrow, KeyCode.A);
				case "Vertical": return Axis(KeyCode.UpArrow, KeyCode.W) - Axis(KeyCode.DownArrow, KeyCode.S);
			}
			throw new UnityException("Input Axis " + axisName + " is not setup.");
		}
		static float Axis(KeyCode a, KeyCode b) { return held.Contains(a) || held.Contains(b) ? 1f : 0f; }

		/// <summary>Host: a key goes down (held until released) or up.</summary>
		public static void SetKey(KeyCode key, bool isHeld)
		{
			if (isHeld && held.Add(key)) down.Add(key);
			if (!isHeld && held.Remove(key)) up.Add(key);
		}

		/// <summary>Host: a key goes down for the next frame only.</summary>
		public static void PressKey(KeyCode key)
		{
			if (held.Add(key)) pressedOnce.Add(key);
			down.Add(key);
		}

		internal static void EndFrame()
		{
			down.Clear();
			up.Clear();
			foreach (KeyCode k in pressedOnce) { held.Remove(k); up.Add(k); }
			pressedOnce.Clear();
		}

		internal static void ResetKeys()
		{
			held.Clear(); down.Clear(); up.Clear(); pressedOnce.Clear();
			mousePosition = acceleration = Vector3.zero;
		}
	}

	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = LandscapeLeft }

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		public static int width { get { return 960; } }
		public static int height { get { return 640; } }
		public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
		public static int sleepTimeout = SleepTimeout.SystemSetting;
	}

	public enum KeyCode
	{
		None, Backspace, Tab, Return, Escape, Space, Delete,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow, DownArrow, RightArrow, LeftArrow, LeftShift, RightShift, LeftControl, RightControl,
		Mouse0, Mouse1, Menu
	}
}
