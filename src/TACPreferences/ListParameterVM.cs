/*
 * Edits a parameter as a choice among display/value pairs: fixed True/False for "bool" and the
 * parameter's own options otherwise. Matching and saving use the value half (Item2).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using TACLibrary.Config;

namespace TACPreferences
{
	public class ListParameterVM : ParameterBaseVM
	{
		public List<Tuple<string, string>> Options { get; private set; }

		private Tuple<string, string> _selectedOption;
		public Tuple<string, string> SelectedOption
		{
			get { return this._selectedOption; }
			set
			{
				// Tuple has no == overload, so this compares references; options come from
				// Options, so reselecting the same entry does nothing.
				if (this._selectedOption == value)
					return;
				this._selectedOption = value;
				this.OnPropertyChanged("SelectedOption");
				// Selecting revalidates at once, so picking any option clears "No Value Selected".
				var error = this.OnVerify();
				if (this.Error != error)
				{
					this.Error = error;
				}
			}
		}

		public ListParameterVM(TACAlgorithmParameter parameter)
			: base(parameter)
		{
			this.Options = new List<Tuple<string, string>>();
			if ("bool".Equals(this.Type, StringComparison.OrdinalIgnoreCase))
			{
				this.Options.Add(new Tuple<string, string>("True", "true"));
				this.Options.Add(new Tuple<string, string>("False", "false"));
			}
			else
			{
				foreach (var o in ((TACAlgorithmParameter_List)parameter).Options)
				{
					this.Options.Add(o);
				}
			}
			// An empty or unmatched current value leaves the selection null without running
			// OnVerify, so no error shows until something is selected or Verify is called.
			if (!string.IsNullOrEmpty(parameter.CurrentValue))
			{
				this.SelectedOption = this.Options.FirstOrDefault(o => o.Item2 == parameter.CurrentValue);
			}
		}

		public override FrameworkElement CreateParameterView()
		{
			return new ListParameterView();
		}

		public override void SetToDefault()
		{
			if (!string.IsNullOrEmpty(this.DefaultString))
			{
				this.SelectedOption = this.Options.FirstOrDefault(o => o.Item2 == this.DefaultString);
			}
			else
			{
				this.SelectedOption = null;
			}
		}

		protected override string OnVerify()
		{
			if (this.SelectedOption == null)
				return "No Value Selected";

			return null;
		}

		public override TACAlgorithmParameter GetParameter()
		{
			var p = this._parameter.Clone();
			// No selection saves a null value.
			p.CurrentValue = this.SelectedOption != null ? this.SelectedOption.Item2 : null;
			return p;
		}
	}
}
