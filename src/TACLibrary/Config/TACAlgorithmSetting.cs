/*
 * Reads and writes a set of algorithm parameters kept in XML. Load turns each Parameter element
 * into a plain parameter, or into a list parameter that also carries text/value options when its
 * type attribute is "list". Both kinds fill themselves through the virtual Read. Save writes them
 * back through the virtual ToXml under an AlgorithmSetting root. Parameters are keyed by their key
 * attribute, and Clone copies each parameter's values into a new dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace TACLibrary.Config
{
	public class TACAlgorithmSetting
	{
		public Dictionary<string, TACAlgorithmParameter> Parameters { get; private set; }

		public TACAlgorithmSetting()
		{
			this.Parameters = new Dictionary<string, TACAlgorithmParameter>();
		}

		/// <summary>
		/// A null element yields an empty setting; when two Parameter elements share a key, the
		/// later one replaces the earlier in the dictionary.
		/// </summary>
		public static TACAlgorithmSetting Load(XElement element)
		{
			var setting = new TACAlgorithmSetting();
			if (element != null)
			{
				foreach (var p in element.Elements("Parameter"))
				{
					var parameter = (string)p.Attribute("type") == "list" ? new TACAlgorithmParameter_List() : new TACAlgorithmParameter();
					parameter.Read(p);
					setting.Parameters[parameter.Key] = parameter;
				}
			}
			return setting;
		}

		public TACAlgorithmSetting Clone()
		{
			var setting = new TACAlgorithmSetting();
			foreach (var p in this.Parameters.Values)
			{
				setting.Parameters[p.Key] = p.Clone();
			}
			return setting;
		}

		public void Save(Stream stream)
		{
			new XElement("AlgorithmSetting", this.Parameters.Values.Select(p => p.ToXml())).Save(stream);
		}
	}

	public class TACAlgorithmParameter
	{
		public string Key { get; set; }
		public string Name { get; set; }
		public string Category { get; set; }
		public string Type { get; set; }
		public bool Editable { get; set; }
		public string DefaultValue { get; set; }
		public string CurrentValue { get; set; }
		public float? Min { get; set; }
		public float? Max { get; set; }

		/// <summary>
		/// MemberwiseClone keeps the runtime type, so a list parameter clones as a list parameter,
		/// but the copy shares the same Options list.
		/// </summary>
		public TACAlgorithmParameter Clone()
		{
			return (TACAlgorithmParameter)this.MemberwiseClone();
		}

		internal virtual void Read(XElement element)
		{
			this.Key = (string)element.Attribute("key");
			this.Name = (string)element.Attribute("name");
			this.Category = (string)element.Attribute("category");
			this.Type = (string)element.Attribute("type");
			// A missing editable attribute means editable; a missing value attribute makes the
			// current value start at the default.
			this.Editable = (bool?)element.Attribute("editable") ?? true;
			this.DefaultValue = (string)element.Attribute("default");
			this.CurrentValue = (string)element.Attribute("value") ?? this.DefaultValue;
			this.Min = Utils.ParseFloat_EN((string)element.Attribute("min"));
			this.Max = Utils.ParseFloat_EN((string)element.Attribute("max"));
		}

		/// <summary>
		/// Null entries in XElement content are skipped, so an absent default, value, min or max
		/// writes no attribute, while Name and Category are written as empty strings. Key and Type
		/// must be non-null because XAttribute rejects a null value. Min and max are formatted with
		/// Utils.EnglishCulture so the decimal separator doesn't depend on the machine's culture.
		/// </summary>
		internal virtual XElement ToXml()
		{
			return new XElement("Parameter",
				new XAttribute("key", this.Key),
				new XAttribute("name", this.Name ?? ""),
				new XAttribute("category", this.Category ?? ""),
				new XAttribute("type", this.Type),
				new XAttribute("editable", this.Editable),
				this.DefaultValue == null ? null : new XAttribute("default", this.DefaultValue),
				this.CurrentValue == null ? null : new XAttribute("value", this.CurrentValue),
				this.Min == null ? null : new XAttribute("min", this.Min.Value.ToString(Utils.EnglishCulture)),
				this.Max == null ? null : new XAttribute("max", this.Max.Value.ToString(Utils.EnglishCulture)));
		}
	}

	public class TACAlgorithmParameter_List : TACAlgorithmParameter
	{
		public List<Tuple<string, string>> Options { get; private set; }

		/// <summary>
		/// Options come from the child Option elements in document order; a missing text or value
		/// attribute gives a null in that tuple.
		/// </summary>
		internal override void Read(XElement element)
		{
			base.Read(element);
			this.Options = element.Elements("Option").Select(o => Tuple.Create((string)o.Attribute("text"), (string)o.Attribute("value"))).ToList();
		}

		/// <summary>
		/// Option elements are appended after the base attributes; Options is set only by Read, so
		/// this relies on the parameter having been read first.
		/// </summary>
		internal override XElement ToXml()
		{
			var element = base.ToXml();
			element.Add(this.Options.Select(o => new XElement("Option", new XAttribute("text", o.Item1), new XAttribute("value", o.Item2))));
			return element;
		}
	}
}
