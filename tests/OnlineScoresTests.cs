// Job 8: the high-score panel's online mode against the server stand-in (stubs/highscore_server.py)
// on a free port of this machine, reached through the http_proxy setting as the README says.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class OnlineScoresTests
	{
		static int FreePort()
		{
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		static Process StartServer(int port)
		{
			string dir = AppContext.BaseDirectory;
			while (!File.Exists(Path.Combine(dir, "stubs", "highscore_server.py"))) dir = Path.GetDirectoryName(dir);
			Process p = Process.Start(new ProcessStartInfo("python3", Path.Combine(dir, "stubs", "highscore_server.py") + " " + port)
				{ RedirectStandardError = true, RedirectStandardOutput = true });
			for (int i = 0; i < 100; i++)
			{
				try { using (new TcpClient("127.0.0.1", port)) return p; }
				catch (SocketException) { System.Threading.Thread.Sleep(50); }
			}
			throw new Exception("high-score server did not start");
		}

		// A player with a level score, stored as the game stores it.
		static void Seed(string name, int levelScore)
		{
			new GameScore(2).playerName = name;
			new GameScore(2).AddResult(levelScore);
		}

		// Presses ONLINE on the high-score panel and waits for the answer; returns the screen.
		static string Online(Host host)
		{
			host.Run("press OnlineButton");
			string screen = host.Look();
			for (int i = 0; i < 100 && screen.Contains("Connecting..."); i++) { host.Run("wait 0.1"); screen = host.Look(); }
			return screen;
		}

		static string OnlineList(Host host)
		{
			host.Run("press HighScoresButton");
			return Online(host);
		}

		[Fact]
		public void TwoPlayersComeBackRankedAndAFailedRequestIsShown()
		{
			int port = FreePort();
			Process server = StartServer(port);
			Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);
			try
			{
				TestSetup.FreshPrefs();
				Seed("Ann", 300);
				Seed("Bob", 500);
				string bob = OnlineList(new Host());
				Assert.Contains("> 1. Bob  500", bob);
				Assert.Contains("Your rank: 1", bob);

				new GameScore(2).playerName = "Ann";
				Host host = new Host();
				string ann = OnlineList(host);
				Assert.Contains("1. Bob  500", ann);
				Assert.Contains("> 2. Ann  300", ann);
				Assert.Contains("TOP 2", ann);
				Assert.Contains("Your rank: 2", ann);

				// An empty stored name still asks the server (not ranked) instead of failing silently.
				(UnityEngine.Object.FindObjectOfType(typeof(LaunchController)) as LaunchController).launchScore.playerName = "";
				Assert.Contains("You are not ranked yet", Online(host));

				server.Kill();
				server.WaitForExit();
				string failed = Online(host);
				Assert.Contains("Online request failed", failed);
				host.Run("press QuitButton");
				Assert.Contains("panel MainMenuPanel", host.Look());
			}
			finally
			{
				Environment.SetEnvironmentVariable("http_proxy", null);
				if (!server.HasExited) server.Kill();
			}
		}
	}
}
