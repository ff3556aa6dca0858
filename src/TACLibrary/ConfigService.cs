/*
 * Keeps one process-wide set of XML settings, grouped as section elements that hold key elements,
 * in a file under the user's application-data folder, and reads array-type configurations from a
 * library folder. The file is read once, when the singleton is built. Every write changes the
 * in-memory tree and then saves the whole tree, both under one lock. The library folder comes from
 * the LibraryPath setting, and GetArrayConfig can lay a user's saved parameter values over a
 * configuration's defaults.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using TACLibrary.Config;

namespace TACLibrary
{
	public class ConfigService
	{
		private static readonly ConfigService _instance = new ConfigService();
		/// <summary>
		/// Guards _settings for both reads and writes, so a save never runs while another thread
		/// changes the tree.
		/// </summary>
		private readonly object _lock = new object();
		private readonly string _folder;
		private readonly string _filePath;
		private readonly XElement _settings;

		public static ConfigService Instance
		{
			get { return _instance; }
		}

		/// <summary>
		/// Runs once, on first use of Instance. An existing file is loaded; otherwise an empty
		/// Settings root stays in memory until the first write creates the file.
		/// </summary>
		private ConfigService()
		{
			this._folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TAC");
			this._filePath = Path.Combine(this._folder, "TAC.settings.xml");
			this._settings = File.Exists(this._filePath) ? XElement.Load(this._filePath) : new XElement("Settings");
		}

		internal string Folder
		{
			get { return this._folder; }
		}

		public string LibraryPath
		{
			// With no stored value, the library defaults to a Library folder inside the TAC
			// settings folder.
			get { return this.GetConfigValue("LibraryPath", "Library") ?? Path.Combine(this._folder, "Library"); }
			set { this.SetConfigValue("LibraryPath", value, "Library"); }
		}

		public string GetConfigValue(string key, string section)
		{
			lock (this._lock)
			{
				var element = this._settings.Element(section);
				element = element == null ? null : element.Element(key);
				return element == null ? null : element.Value;
			}
		}

		public bool GetConfigValueBool(string key, string section, bool defaultValue)
		{
			bool value;
			return bool.TryParse(this.GetConfigValue(key, section), out value) ? value : defaultValue;
		}

		public void SetConfigValue(string key, bool value, string section)
		{
			this.SetConfigValue(key, value.ToString(), section);
		}

		public void SetConfigValue(string key, string value, string section)
		{
			lock (this._lock)
			{
				var element = this._settings.Element(section);
				if (element == null)
				{
					element = new XElement(section);
					this._settings.Add(element);
				}
				// SetElementValue adds or replaces the key element, and a null value removes it.
				element.SetElementValue(key, value);
				// The folder may not exist before the first write, so it is created here.
				Directory.CreateDirectory(this._folder);
				this._settings.Save(this._filePath);
			}
		}

		public List<TACArrayConfig> GetInstalledArrayConfigs()
		{
			var result = new List<TACArrayConfig>();
			var libraryPath = this.LibraryPath;
			// A missing library folder gives an empty list, not an error.
			if (Directory.Exists(libraryPath))
			{
				foreach (var file in Directory.GetFiles(libraryPath, "*.tac_array_config"))
				{
					result.Add(TACArrayConfig.Load(file));
				}
			}
			return result;
		}

		public TACArrayConfig GetArrayConfig(string arrayType, bool loadUserSetting)
		{
			var libraryPath = this.LibraryPath;
			var path = Path.Combine(libraryPath, arrayType + ".tac_array_config");
			if (!File.Exists(path))
				return null;
			var config = TACArrayConfig.Load(path);
			var userPath = Path.Combine(libraryPath, arrayType + ".user.algorithm_setting");
			if (loadUserSetting && File.Exists(userPath))
			{
				// Only CurrentValue of keys already in the configuration is taken. Unknown keys
				// are ignored, and DefaultValue stays as loaded.
				foreach (var p in TACAlgorithmSetting.Load(XElement.Load(userPath)).Parameters.Values)
				{
					TACAlgorithmParameter parameter;
					if (config.AlgorithmSetting.Parameters.TryGetValue(p.Key, out parameter))
					{
						parameter.CurrentValue = p.CurrentValue;
					}
				}
			}
			return config;
		}
	}
}
