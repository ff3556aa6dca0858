/*
 * Loads an array configuration file from XML into objects. The array type comes from the file
 * name, and the file's last write time is recorded. Each Version element becomes a version with
 * its library file list, its probeset summarize methods and an optional threshold. The
 * AlgorithmSetting element goes through TACAlgorithmSetting.Load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace TACLibrary.Config
{
	public class TACArrayConfig
	{
		public string ArrayType { get; private set; }
		public List<TACArrayConfigVersion> Versions { get; private set; }
		public TACAlgorithmSetting AlgorithmSetting { get; private set; }
		public DateTime LastWriteTimeUtc { get; private set; }
		public string FilePath { get; private set; }

		/// <summary>
		/// ArrayType is the file name without its extension, so "X.tac_array_config" gives "X"; a
		/// missing AlgorithmSetting element gives an empty setting rather than null.
		/// </summary>
		public static TACArrayConfig Load(string filePath)
		{
			var root = XDocument.Load(filePath).Root;
			return new TACArrayConfig()
			{
				ArrayType = Path.GetFileNameWithoutExtension(filePath),
				Versions = root.Elements("Version").Select(v => new TACArrayConfigVersion(v)).ToList(),
				AlgorithmSetting = TACAlgorithmSetting.Load(root.Element("AlgorithmSetting")),
				LastWriteTimeUtc = File.GetLastWriteTimeUtc(filePath),
				FilePath = filePath
			};
		}
	}

	public class TACArrayConfigVersion
	{
		private readonly TACThreshold _posNegAUCThreshold;

		public string Version { get; private set; }
		public string Description { get; private set; }
		public List<string> LibraryFiles { get; private set; }
		public TACProbesetSummarize ProbesetSummarize { get; private set; }

		public TACArrayConfigVersion(XElement element)
		{
			this.Version = (string)element.Attribute("version");
			this.Description = (string)element.Attribute("description");
			// Each LibraryFile element's text is trimmed, so whitespace and line breaks around it
			// in the XML don't end up in the file names.
			this.LibraryFiles = element.Elements("LibraryFile").Select(f => f.Value.Trim()).ToList();
			this.ProbesetSummarize = new TACProbesetSummarize(element.Element("ProbesetSummarize"));
			// Without a PosNegAUCThreshold element the field stays null, and GetPosNegAUCThreshold
			// returns null.
			var threshold = element.Element("PosNegAUCThreshold");
			if (threshold != null)
			{
				this._posNegAUCThreshold = new TACThreshold() { Value2 = (string)threshold.Attribute("value2") };
			}
		}

		public TACThreshold GetPosNegAUCThreshold()
		{
			return this._posNegAUCThreshold;
		}
	}

	public class TACProbesetSummarize
	{
		public List<TACProbesetSummarizeMethod> Methods { get; private set; }

		/// <summary>
		/// A missing ProbesetSummarize element leaves Methods empty rather than null.
		/// </summary>
		public TACProbesetSummarize(XElement element)
		{
			this.Methods = new List<TACProbesetSummarizeMethod>();
			if (element != null)
			{
				foreach (var m in element.Elements("Method"))
				{
					this.Methods.Add(new TACProbesetSummarizeMethod() { Name = (string)m.Attribute("name"), ChpFileSuffix = (string)m.Attribute("chpFileSuffix") });
				}
			}
		}

		/// <summary>
		/// Case-insensitive, so "DABG" or "Dabg" also count; a method with no name never matches.
		/// </summary>
		public bool HasDABG()
		{
			return this.Methods.Any(m => "dabg".Equals(m.Name, StringComparison.OrdinalIgnoreCase));
		}
	}

	public class TACProbesetSummarizeMethod
	{
		public string Name { get; set; }
		public string ChpFileSuffix { get; set; }
	}

	public class TACThreshold
	{
		public string Value2 { get; set; }
	}
}
