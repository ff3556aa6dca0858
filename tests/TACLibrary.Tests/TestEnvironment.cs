/*
 * Prepares a shared test environment. A module initializer redirects the application-data folder
 * to a per-run temporary folder before ConfigService is first used. A local NetAffx server is
 * started on demand, and helpers write the server settings and create fresh library folders.
 * Parallel runs are turned off because every test shares the one ConfigService singleton and its
 * settings file.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using TACLibrary;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TACLibrary.Tests
{
	internal static class TestEnvironment
	{
		public static readonly string Folder = Path.Combine(Path.GetTempPath(), "TAC.Tests", Guid.NewGuid().ToString("N"));

		[ModuleInitializer]
		internal static void Initialize()
		{
			// ConfigService keeps its settings under the application-data folder, XDG_CONFIG_HOME here
			Directory.CreateDirectory(Folder);
			// This must run before ConfigService.Instance is first touched, because its
			// constructor fixes the settings folder once.
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Folder);
		}

		/// <summary>
		/// The server starts at most once per run, on the first UseNetAffx call.
		/// </summary>
		private static readonly Lazy<string> _netAffxUrl = new Lazy<string>(StartNetAffx);

		public static int FreePort()
		{
			// Port 0 lets the system pick a free port, which is read back and then released.
			var free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			var port = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			return port;
		}

		private static string StartNetAffx()
		{
			var port = FreePort();
			// Runs on a background thread, because Main loops forever and would otherwise keep the
			// test process alive.
			new Thread(() => NetAffx.Program.Main(new[] { Path.Combine(AppContext.BaseDirectory, "Library"), port.ToString() })) { IsBackground = true }.Start();
			// Polls up to 50 times at 100 ms intervals, about five seconds, until the server
			// accepts a connection; the URL is returned either way.
			for (var i = 0; i < 50; i++)
			{
				try
				{
					new TcpClient("127.0.0.1", port).Dispose();
					break;
				}
				catch (SocketException)
				{
					Thread.Sleep(100);
				}
			}
			return "http://127.0.0.1:" + port + "/";
		}

		public static void UseNetAffx(string user)
		{
			// Resets the proxy so that a proxy enabled by an earlier test does not carry over.
			ConfigService.Instance.SetConfigValue("ProxyEnable", false, "Proxy");
			ConfigService.Instance.SetConfigValue("NetAffxUrl", _netAffxUrl.Value, "NetAffx");
			ConfigService.Instance.SetConfigValue("NetAffxUser", user, "NetAffx");
			ConfigService.Instance.SetConfigValue("NetAffxPassword", Utils.Encrypt("password"), "NetAffx");
		}

		public static string NewLibrary(params string[] sampleFiles)
		{
			var library = Directory.CreateDirectory(Path.Combine(Folder, Guid.NewGuid().ToString("N"))).FullName;
			foreach (var file in sampleFiles)
			{
				File.Copy(Path.Combine(AppContext.BaseDirectory, "Library", file), Path.Combine(library, file));
			}
			// Saved to the settings file, so later calls read configurations from this folder.
			ConfigService.Instance.LibraryPath = library;
			return library;
		}
	}
}
