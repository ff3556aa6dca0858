/*
 * Builds the settings dialog for one array type: the constructor clones its algorithm setting,
 * derives the applicable categories from the analysis types its versions support, and wraps each
 * editable parameter of those categories in a typed view model grouped by CategoryVM. A Save close
 * is refused while a parameter reports an error. Save then writes a fresh clone of the original,
 * with every edited parameter replaced, to a per-array-type user file in the library folder.
 */
using TACLibrary;
using TACLibrary.Config;
using System.Windows;
using TACResources;
using TACResources.ViewModels;
using System.ComponentModel;
using System.Linq;
using System.Collections.Generic;
using System;

namespace TACPreferences
{
	public class ConfigArrayTypeDialogVM : DialogVM
	{
		private readonly string _arrayType;
		/// <summary>
		/// Parameter view models wrap this clone's parameter objects, and GetSetting clones it
		/// again so unedited parameters carry over.
		/// </summary>
		private readonly TACAlgorithmSetting _original;

		public List<CategoryVM> Categories { get; private set; }
		public GenericCommand DefaultCommand { get; private set; }

		public ConfigArrayTypeDialogVM(TACArrayConfig config, 
        TACArrayConfigVersion currentVersion = null, 
        AnalysisType? analysisType = null)
			: base("Array Type Configuration",
			new Size(600, 600),
			new DialogWindowOptions(DialogButton.OKCancel, null, false, true, false, false, true, true)
			{
				OKButtonText = "Save"
			})
		{
			this._arrayType = config.ArrayType;
			this.Title = config.ArrayType + " Configuration";

			var categories = new Dictionary<string, CategoryVM>();
			this._original = config.AlgorithmSetting.Clone();

			var supportedCategories = GetSupportedCategories(GetSupportedAnalysisTypes(config));
			// Also offered when no supported analysis type brings it in but a version's summarize
			// step reports HasDABG.
			if (!supportedCategories.Contains("expressed"))
			{
				if (config.Versions.Any(v => v.ProbesetSummarize.HasDABG()))
				{
					supportedCategories.Add("expressed");
				}
			}

			// The first version decides the threshold by default; with no versions the threshold
			// stays null and its category is omitted.
			if (currentVersion == null)
			{
				currentVersion = config.Versions.FirstOrDefault();
			}

			TACThreshold posNegAUCThreshold = null;

			if (currentVersion != null)
			{
				posNegAUCThreshold = currentVersion.GetPosNegAUCThreshold();
			}

			if (posNegAUCThreshold != null)
			{
				supportedCategories.Add("posNegAucThreshold");
			}

			// Null when no analysis type is given, which leaves every category expanded; for
			// Methylation only "EGA" and any threshold category stay open.
			HashSet<string> expandedCategories = null;

			if (analysisType != null)
			{
				expandedCategories = GetSupportedCategories(new HashSet<AnalysisType> { analysisType.Value });

				if (posNegAUCThreshold != null)
				{
					expandedCategories.Add("posNegAucThreshold");
				}
			}

			foreach (var p in this._original.Parameters.Values)
			{
				// Skipped parameters get no view model but still reach the saved file through the
				// clone in GetSetting.
				if (supportedCategories.Contains(p.Category) && p.Editable)
				{
					CategoryVM c;
					if (!categories.TryGetValue(p.Category, out c))
					{
						c = new CategoryVM(p.Category);
						categories[p.Category] = c;
					}

					// DefaultString reads this same object, so resetting to default uses the
					// version's threshold.
					if (posNegAUCThreshold != null && p.Key == "custom_pos_neg_auc_threshold")
					{
						p.DefaultValue = posNegAUCThreshold.Value2;
					}

					c.Parameters.Add(this.GetParameterVM(p));

					// If there are any categories that we don't need to expand then collapse them
					// This will leave, for example for Methylation, certain categories expanded and certain not
					if (expandedCategories != null && !expandedCategories.Contains(p.Category))
					{
						c.IsExpanded = false;
					}
				}
			}
			this.Categories = categories.Values.ToList();
			this.DefaultCommand = new GenericCommand(this.SetToDefault);
		}

		/// <summary>
		/// Unions the analysis types of every summarize method of every version, as given by each
		/// method's CHP file suffix.
		/// </summary>
		private static HashSet<AnalysisType> GetSupportedAnalysisTypes(TACArrayConfig config)
		{
			var result = new HashSet<AnalysisType>();

			foreach (var version in config.Versions)
			{
				foreach (var method in version.ProbesetSummarize.Methods)
				{
					foreach (var at in Utils.GetSupportedAnalysisTypes(Utils.GetChpFileType(method.ChpFileSuffix)))
					{
						result.Add(at);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Example: {GeneT, Exon} gives geneFilter, limma, exonFilter, expressed and
		/// eventAlgorithm; duplicates merge and unlisted types add nothing.
		/// </summary>
		private static HashSet<string> GetSupportedCategories(HashSet<AnalysisType> analysisTypes)
		{
			var result = new HashSet<string>();
			foreach (var at in analysisTypes)
			{
				switch (at)
				{
					case AnalysisType.GeneT:
						result.Add("geneFilter");
						result.Add("limma");
						break;
					case AnalysisType.Exon:
						result.Add("geneFilter");
						result.Add("exonFilter");
						result.Add("limma");
						result.Add("expressed");
						result.Add("eventAlgorithm");
						break;
					case AnalysisType.Methylation:
						result.Add("EGA");
						break;
					case AnalysisType.Splicing:
						result.Add("EGA");
						break;
				}
			}
			return result;
		}

		private void SetToDefault()
		{
			foreach (var category in this.Categories)
			{
				foreach (var p in category.Parameters)
				{
					p.SetToDefault();
				}
			}
		}

		public void Save()
		{
			var newSetting = this.GetSetting();
			// FileMode.Create replaces any existing user file.
			using (var stream = new System.IO.FileStream(System.IO.Path.Combine(ConfigService.Instance.LibraryPath, _arrayType + ".user.algorithm_setting"), System.IO.FileMode.Create))
			{
				newSetting.Save(stream);
			}
		}

		private TACAlgorithmSetting GetSetting()
		{
			var setting = this._original.Clone();
			foreach (var category in this.Categories)
			{
				foreach (var parameter in category.Parameters)
				{
					var p = parameter.GetParameter();
					setting.Parameters[p.Key] = p;
				}
			}
			return setting;
		}

		private ParameterBaseVM GetParameterVM(TACAlgorithmParameter p)
		{
			// "bool" reuses the list editor with fixed True/False options; an unknown type throws
			// while the dialog is being built.
			switch (p.Type)
			{
				case "string":
					return new StringValueParameterVM(p);
				case "bool":
					return new ListParameterVM(p);
				case "float":
					return new FloatValueParameterVM(p);
				case "int":
					return new IntValueParameterVM(p);
				case "list":
					return new ListParameterVM(p);
				default:
					throw new NotSupportedException(string.Format("The type \"{0}\" is not supported.", p.Type));
			}
		}

		public override void OnWindowClosing(CancelEventArgs e)
		{
			// Only a Save close is validated, so Cancel can close the dialog even with invalid
			// values.
			if (this.DialogResult == true)
			{
				var error = this.GetFirstError();
				if (!string.IsNullOrEmpty(error))
				{
					e.Cancel = true;
					DialogService.Instance.ShowMessage(error);
				}
			}
			base.OnWindowClosing(e);
		}

		/// <summary>
		/// Category order decides which error is reported.
		/// </summary>
		private string GetFirstError()
		{
			foreach (var category in this.Categories)
			{
				foreach (var p in category.Parameters)
				{
					if (p.HasError)
						return p.Error;
				}
			}
			return null;
		}

		#region DialogVM

		protected override FrameworkElement CreateNewView()
		{
			return new ConfigArrayTypeDialog();
		}

		#endregion
	}
}
