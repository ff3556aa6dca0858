/*
 * Groups the editable parameter view models of one algorithm-setting category under a readable
 * heading, with an expanded state the dialog may collapse; the caller fills Parameters after
 * construction.
 */
using System.Collections.Generic;
using TACResources.ViewModels;

namespace TACPreferences
{
	public class CategoryVM : BaseVM
	{
		/// <summary>
		/// Every category starts expanded; the configuration dialog collapses those outside the
		/// requested analysis type.
		/// </summary>
		private bool _isExpanded = true;

		public string Category { get; private set; }
		public string DisplayName { get; private set; }
		public List<ParameterBaseVM> Parameters { get; private set; }

		public bool IsExpanded
		{
			get { return this._isExpanded; }
			set { this.SetField(ref this._isExpanded, value); }
		}

		public CategoryVM(string category)
		{
			this.Category = category;
			string displayName;
			// Known category keys get a fixed label; any other key, such as "foo", is shown
			// unchanged as "foo".
			switch (this.Category)
			{
				case "geneFilter":
					displayName="Gene-Level Default Filter Criteria";
					break;
				case "exonFilter":
					displayName="Exon-Level Default Filter Criteria";
					break;
				case "expressed":
					displayName="Is Expressed Criteria";
					break;
				case "limma":
					displayName="Limma";
					break;
				case "eventAlgorithm":
					displayName="Event Algorithm";
					break;
				case "EGA":
					displayName="Exploratory Grouping Analysis";
					break;
				case "posNegAucThreshold":
					displayName="Pos/Neg AUC Threshold";
					break;
				default:
					displayName=this.Category;
					break;
			}
			this.DisplayName = displayName;
			this.Parameters = new List<ParameterBaseVM>();
		}
	}
}
