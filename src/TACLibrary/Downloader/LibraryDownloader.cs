/*
 * Talks to a library file service over HTTP, fetching JSON listings of files by type or by array
 * type and names. Download writes the listed files into the configured library folder. Every
 * request goes through Request, which reads the base URL, basic-auth credentials and an optional
 * proxy from ConfigService. Download reports progress through StatusChanged and honours the
 * cancellation token given at construction. Static helpers decide whether a local file is outdated
 * or missing.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using TACLibrary.Config;

namespace TACLibrary.Downloader
{
	public class LibraryDownloader
	{
		private const string DefaultUrl = "https://netaffx.vendor-store.example/tac/";
		private readonly CancellationToken _cancellationToken;

		public event EventHandler<LibraryDownloadStatus> StatusChanged;

		public LibraryDownloader()
			: this(CancellationToken.None)
		{
		}

		/// <summary>
		/// The token is checked before each file and after each chunk in Download; the
		/// parameterless constructor passes a token that never cancels.
		/// </summary>
		public LibraryDownloader(CancellationToken cancellationToken)
		{
			this._cancellationToken = cancellationToken;
		}

		public LibraryInfoJSON[] GetFileInfosByTypes(string type)
		{
			return this.GetFileInfos("files?type=" + Uri.EscapeDataString(type));
		}

		public LibraryInfoJSON[] GetFileInfosByNames(string arrayType, string[] names)
		{
			// The names are joined with commas before escaping, so each comma is sent encoded as
			// %2C in the query.
			return this.GetFileInfos("files?array_type=" + Uri.EscapeDataString(arrayType) + "&names=" + Uri.EscapeDataString(string.Join(",", names)));
		}

		private LibraryInfoJSON[] GetFileInfos(string query)
		{
			using (var response = this.Request(query))
			using (var reader = new StreamReader(response.GetResponseStream()))
			{
				return JsonConvert.DeserializeObject<LibraryInfoJSON[]>(reader.ReadToEnd());
			}
		}

		/// <summary>
		/// Trailing slashes are trimmed from the base URL and one is added, so a base of "x/tac" or
		/// "x/tac/" with path "files" both give "x/tac/files". Credentials go in a Basic header:
		/// "user:password" in UTF-8, Base64-encoded, with the stored password passed through
		/// Utils.Decrypt first.
		/// </summary>
		private WebResponse Request(string path)
		{
			var config = ConfigService.Instance;
			var url = config.GetConfigValue("NetAffxUrl", "NetAffx") ?? DefaultUrl;
			var request = WebRequest.Create(url.TrimEnd('/') + "/" + path);
			var credentials = config.GetConfigValue("NetAffxUser", "NetAffx") + ":" + Utils.Decrypt(config.GetConfigValue("NetAffxPassword", "NetAffx"));
			request.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(credentials));
			// The proxy port goes through int.Parse, so when the proxy is enabled a missing or
			// non-numeric ProxyPort throws.
			if (config.GetConfigValueBool("ProxyEnable", "Proxy", false))
			{
				request.Proxy = new WebProxy(config.GetConfigValue("ProxyAddress", "Proxy"), int.Parse(config.GetConfigValue("ProxyPort", "Proxy")))
				{
					Credentials = new NetworkCredential(config.GetConfigValue("ProxyUser", "Proxy"), Utils.Decrypt(config.GetConfigValue("ProxyPassword", "Proxy")))
				};
			}
			return request.GetResponse();
		}

		/// <summary>
		/// Compares in UTC: a server time later than the local write time means an update exists;
		/// equal times count as up to date.
		/// </summary>
		public static bool HasUpdates(DateTime lastWriteTimeUtc, LibraryInfoJSON info)
		{
			return info.last_modified.ToUniversalTime() > lastWriteTimeUtc;
		}

		/// <summary>
		/// Returns the required and extra names for which no matching file exists under
		/// libraryPath, optionally searching subfolders. Names act as search patterns, so wildcards
		/// in them match. A null version gives null, not an empty array.
		/// </summary>
		public static string[] CheckForMissingFiles(TACArrayConfigVersion version, string[] otherFiles, string libraryPath, bool searchSubfolders)
		{
			if (version == null)
				return null;
			var option = searchSubfolders ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
			return version.LibraryFiles.Concat(otherFiles ?? new string[0])
				.Where(name => Directory.GetFiles(libraryPath, name, option).Length == 0)
				.ToArray();
		}

		/// <summary>
		/// Looks up only the configuration file named after the array type, and downloads it when
		/// the server lists it and the local copy is absent or older.
		/// </summary>
		public static void DownloadOrUpdateConfigurationFile(string arrayType)
		{
			var downloader = new LibraryDownloader();
			var name = arrayType + ".tac_array_config";
			var path = Path.Combine(ConfigService.Instance.LibraryPath, name);
			var info = downloader.GetFileInfosByNames(arrayType, new[] { name }).FirstOrDefault();
			if (info != null && (!File.Exists(path) || HasUpdates(File.GetLastWriteTimeUtc(path), info)))
			{
				downloader.Download(new[] { info });
			}
		}

		public void Download(LibraryInfoJSON[] files)
		{
			var libraryPath = ConfigService.Instance.LibraryPath;
			Directory.CreateDirectory(libraryPath);
			// Progress is measured against the sum of the advertised sizes, not the bytes actually
			// received.
			var totalBytes = files.Sum(f => f.size);
			long doneBytes = 0;
			var watch = Stopwatch.StartNew();
			var buffer = new byte[81920];
			for (var i = 0; i < files.Length; i++)
			{
				this._cancellationToken.ThrowIfCancellationRequested();
				var path = Path.Combine(libraryPath, files[i].name);
				// Each file is written to a ".part" file first and moved to the final name only
				// after the whole stream is copied, so an interrupted transfer doesn't leave a
				// truncated file under the real name.
				var partPath = path + ".part";
				try
				{
					using (var response = this.Request("files/" + Uri.EscapeDataString(files[i].name)))
					using (var input = response.GetResponseStream())
					using (var output = File.Create(partPath))
					{
						int read;
						while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
						{
							output.Write(buffer, 0, read);
							doneBytes += read;
							// Progress is capped at 100 because received bytes can exceed
							// advertised sizes; with 200 advertised bytes and 50 done it is 25.0,
							// and a zero total reports 100. Speed is average MiB per second across
							// all files since Download began: 2,097,152 bytes after 4 seconds
							// gives "0.50". The 0.001-second floor keeps the first chunk from
							// dividing by zero.
							this.OnStatusChanged(new LibraryDownloadStatus()
							{
								OverallProgress = totalBytes > 0 ? Math.Min(100.0, doneBytes * 100.0 / totalBytes) : 100.0,
								TotalBytes = totalBytes,
								StatusMessage = string.Format("Downloading {0} ({1} of {2})", files[i].name, i + 1, files.Length),
								DownloadSpeedString = (doneBytes / 1048576.0 / Math.Max(watch.Elapsed.TotalSeconds, 0.001)).ToString("0.00", Utils.EnglishCulture)
							});
							this._cancellationToken.ThrowIfCancellationRequested();
						}
					}
					// File.Delete doesn't throw for an absent file, and File.Move fails when the
					// target exists, so the old copy is removed first.
					File.Delete(path);
					File.Move(partPath, path);
				}
				catch
				{
					// Any failure, including cancellation, removes this file's partial download
					// and rethrows; files finished earlier in the loop stay in place.
					File.Delete(partPath);
					throw;
				}
			}
		}

		/// <summary>
		/// Raised synchronously on the thread running Download; the handler is copied first so an
		/// unsubscribe between the check and the call can't leave it null.
		/// </summary>
		private void OnStatusChanged(LibraryDownloadStatus status)
		{
			var handler = this.StatusChanged;
			if (handler != null)
				handler(this, status);
		}
	}
}
