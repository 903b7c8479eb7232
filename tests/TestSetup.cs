// Shared setup for the tests: they run one after another (the engine stand-in is static),
// and each starts from a fresh engine and its own empty PlayerPrefs file.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	public static class TestSetup
	{
		static readonly List<string> prefsFiles = new List<string>();

		static TestSetup()
		{
			AppDomain.CurrentDomain.ProcessExit += (s, e) => {
				foreach (string f in prefsFiles) try { File.Delete(f); } catch (IOException) {}
			};
		}

		/// <summary>Points PlayerPrefs at a new, empty temp file and returns its path.</summary>
		public static string FreshPrefs()
		{
			string path = Path.Combine(Path.GetTempPath(), "game-tests-prefs-" + Guid.NewGuid().ToString("N") + ".txt");
			lock (prefsFiles) prefsFiles.Add(path);
			PlayerPrefs.path = path;
			return path;
		}

		/// <summary>Destroys everything in the engine, resets time and input, and gives fresh PlayerPrefs.</summary>
		public static void FreshEngine()
		{
			Engine.Reset();
			FreshPrefs();
		}
	}
}
