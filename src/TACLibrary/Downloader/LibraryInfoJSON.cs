/*
 * Data shapes for the library service: file listings deserialized from its JSON, with property
 * names matching the JSON fields, and the progress arguments raised while downloading.
 */
using System;

namespace TACLibrary.Downloader
{
	public class LibraryInfoJSON
	{
		public string name { get; set; }
		public string type { get; set; }
		public string array_type { get; set; }
		public long size { get; set; }
		public string file_checksum { get; set; }
		public DateTime last_modified { get; set; }

		/// <summary>
		/// Requires a non-empty name and a non-negative size.
		/// </summary>
		public bool IsValid()
		{
			return !string.IsNullOrEmpty(this.name) && this.size >= 0;
		}
	}

	public class LibraryDownloadStatus : EventArgs
	{
		public double OverallProgress { get; set; }
		public long TotalBytes { get; set; }
		public string StatusMessage { get; set; }
		public string DownloadSpeedString { get; set; }
	}
}
