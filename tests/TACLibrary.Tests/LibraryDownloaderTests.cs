/*
 * Runs LibraryDownloader against the NetAffx.Program HTTP server that TestEnvironment starts on a
 * loopback port, serving the Library folder copied beside the tests. Each test first calls
 * UseNetAffx, which points the settings at that server and turns the proxy off, and most tests
 * then work in a fresh library folder. The tests cover listing and comparing a configuration,
 * downloading its missing files with progress events, cancelling mid-download, a request with no
 * user, and routing through a configured proxy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using TACLibrary.Downloader;
using Xunit;

namespace TACLibrary.Tests
{
	public class LibraryDownloaderTests
	{
		private const string ArrayType = "SampleGene-1_0";
		private const string ConfigName = ArrayType + ".tac_array_config";

		[Fact]
		public void ListedConfigIsComparedWithTheInstalledOne()
		{
			TestEnvironment.UseNetAffx("tester@example.com");
			// The library holds only the configuration and its pgf file, so the clf and mps files
			// of version r1 count as missing.
			var library = TestEnvironment.NewLibrary(ConfigName, ArrayType + ".r1.pgf");

			var info = new LibraryDownloader().GetFileInfosByTypes("tac_array_config").Single();

			Assert.Equal(ConfigName, info.name);
			Assert.True(info.IsValid());
			Assert.Equal(Utils.GetFileCheckSum(Path.Combine(library, ConfigName)), info.file_checksum);
			var config = ConfigService.Instance.GetArrayConfig(ArrayType, false);
			// The installed file's write time counts as up to date, while a time one minute before
			// the listed last_modified counts as needing an update.
			Assert.False(LibraryDownloader.HasUpdates(config.LastWriteTimeUtc, info));
			Assert.True(LibraryDownloader.HasUpdates(info.last_modified.AddMinutes(-1), info));
			var missing = LibraryDownloader.CheckForMissingFiles(config.Versions[0], null, library, true);
			Assert.Equal(new[] { ArrayType + ".r1.clf", ArrayType + ".r1.mps" }, missing);
		}

		[Fact]
		public void ConfigAndItsMissingFilesAreDownloadedWithProgress()
		{
			TestEnvironment.UseNetAffx("tester@example.com");
			var library = TestEnvironment.NewLibrary();

			// The library starts empty, so the configuration is fetched first; its version then
			// lists all three library files as missing.
			LibraryDownloader.DownloadOrUpdateConfigurationFile(ArrayType);
			var config = ConfigService.Instance.GetArrayConfig(ArrayType, false);
			var missing = LibraryDownloader.CheckForMissingFiles(config.Versions[0], null, library, true);
			var downloader = new LibraryDownloader();
			var files = downloader.GetFileInfosByNames(ArrayType, missing);
			var statuses = new List<LibraryDownloadStatus>();
			downloader.StatusChanged += (sender, status) => statuses.Add(status);
			downloader.Download(files);

			Assert.Equal(3, files.Length);
			Assert.Empty(LibraryDownloader.CheckForMissingFiles(config.Versions[0], null, library, true));
			Assert.All(files, f => Assert.Equal(f.file_checksum, Utils.GetFileCheckSum(Path.Combine(library, f.name))));
			// The final event's total matches the sum of the listed sizes and reaches 100 percent.
			Assert.Equal(files.Sum(f => f.size), statuses.Last().TotalBytes);
			Assert.Equal(100.0, statuses.Last().OverallProgress);
			// The first event comes before completion, so progress is reported during the transfer
			// and not only at its end.
			Assert.True(statuses.First().OverallProgress < 100.0);
		}

		[Fact]
		public void CancelledDownloadLeavesNoPartialFile()
		{
			TestEnvironment.UseNetAffx("tester@example.com");
			var library = TestEnvironment.NewLibrary();
			using (var cancellation = new CancellationTokenSource())
			{
				var downloader = new LibraryDownloader(cancellation.Token);
				var files = downloader.GetFileInfosByNames(ArrayType, new[] { ArrayType + ".r1.pgf", ArrayType + ".r1.clf" });
				// Cancels on the first status event; the partly written file must not remain in
				// the folder.
				downloader.StatusChanged += (sender, status) => cancellation.Cancel();

				Assert.Throws<OperationCanceledException>(() => downloader.Download(files));
			}
			Assert.Empty(Directory.GetFiles(library));
		}

		[Fact]
		public void RequestWithoutUserIsRefused()
		{
			// A null user removes the NetAffxUser setting. The server answers 401 when the Basic
			// credentials are missing or have an empty user name.
			TestEnvironment.UseNetAffx(null);

			var error = Assert.Throws<WebException>(() => new LibraryDownloader().GetFileInfosByTypes("tac_array_config"));
			Assert.Equal(HttpStatusCode.Unauthorized, ((HttpWebResponse)error.Response).StatusCode);
		}

		[Fact]
		public void EnabledProxyIsUsed()
		{
			TestEnvironment.UseNetAffx("tester@example.com");
			ConfigService.Instance.SetConfigValue("ProxyAddress", "127.0.0.1", "Proxy");
			// Nothing listens on this free port, so the request fails only if it goes through the
			// proxy instead of the working server.
			ConfigService.Instance.SetConfigValue("ProxyPort", TestEnvironment.FreePort().ToString(), "Proxy");
			ConfigService.Instance.SetConfigValue("ProxyEnable", true, "Proxy");

			Assert.Throws<WebException>(() => new LibraryDownloader().GetFileInfosByTypes("tac_array_config"));
		}
	}
}
