using System;
using System.IO;
using System.Runtime.CompilerServices;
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
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Folder);
		}

		public static string NewLibrary(params string[] sampleFiles)
		{
			var library = Directory.CreateDirectory(Path.Combine(Folder, Guid.NewGuid().ToString("N"))).FullName;
			foreach (var file in sampleFiles)
			{
				File.Copy(Path.Combine(AppContext.BaseDirectory, "Library", file), Path.Combine(library, file));
			}
			ConfigService.Instance.LibraryPath = library;
			return library;
		}
	}
}
