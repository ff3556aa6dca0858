/*
 * Base for one editable algorithm parameter: it exposes the wrapped parameter's metadata and keeps
 * the validation message that subclasses produce in OnVerify. It builds, once, a sentence-like row
 * that mixes the name text, the subclass's editor and an error marker. Subclasses supply the
 * editor, the reset and the edited copy returned by GetParameter.
 */
using System;
using System.Windows.Controls;
using System.Windows.Documents;
using TACResources;
using System.Windows.Input;
using TACLibrary.Config;
using TACResources.ViewModels;
using System.Windows;

namespace TACPreferences
{
	public abstract class ParameterBaseVM : BaseVM
	{
		protected readonly TACAlgorithmParameter _parameter;
		private string _error;
		private FrameworkElement _view;

		public abstract TACAlgorithmParameter GetParameter();

		public abstract void SetToDefault();

		protected abstract string OnVerify();

		public abstract FrameworkElement CreateParameterView();

		public string Type
		{
			get { return this._parameter.Type; }
		}

		public string Category
		{
			get { return this._parameter.Category; }
		}

		public string Name
		{
			get { return this._parameter.Name; }
		}

		public float? Min
		{
			get { return this._parameter.Min; }
		}

		public float? Max
		{
			get { return this._parameter.Max; }
		}

		public string Error
		{
			get { return this._error; }
			protected set
			{
				// HasError derives from _error, so both changes are announced; null means valid.
				if (this._error == value)
					return;
				this._error = value;
				this.OnPropertyChanged("Error", "HasError");
			}
		}

		public bool HasError
		{
			get { return this._error != null; }
		}

		public ICommand DefaultCommand { get; private set; }

		public virtual string DefaultString
		{
			get { return this._parameter.DefaultValue; }
		}

		public ParameterBaseVM(TACAlgorithmParameter parameter)
		{
			this._parameter = parameter;
			// Resets only this parameter, unlike the dialog-wide default command.
			this.DefaultCommand = new GenericCommand(this.SetToDefault);
		}

		public virtual void Verify()
		{
			this.Error = this.OnVerify();
		}

		private FrameworkElement GetParameterView()
		{
			var parameterView = this.CreateParameterView();
			parameterView.DataContext = this;
			return parameterView;
		}

		/// <summary>
		/// Built on first use and cached, so the row and its editors are created once per view
		/// model.
		/// </summary>
		public FrameworkElement View
		{
			get
			{
				if (this._view == null)
				{
					var textBlock = new TextBlock();
					textBlock.VerticalAlignment = VerticalAlignment.Center;
					textBlock.TextWrapping = TextWrapping.Wrap;

					// "{0}" marks where the editor goes inside the name. Example: "Use top {0}
					// probes" splits into "Use top " and " probes", giving text, editor, text;
					// each extra "{0}" inserts another editor bound to the same view model.
					if (this.Name.Contains("{0}"))
					{
						var names = this.Name.Split(new[] { "{0}" }, StringSplitOptions.None);
						if (names.Length > 0)
						{
							for (var i = 0; i < names.Length; i++)
							{
								if (!string.IsNullOrEmpty(names[i]))
								{
									textBlock.Inlines.Add(new Run(names[i]));
								}

								if (i < names.Length - 1)
								{
									textBlock.Inlines.Add(new InlineUIContainer(this.GetParameterView())
									{
										BaselineAlignment = BaselineAlignment.Center
									});
								}
							}
						}
						else
						{
							textBlock.Inlines.Add(new Run(this.Name + ": "));
							textBlock.Inlines.Add(new InlineUIContainer(this.GetParameterView())
							{
								BaselineAlignment = BaselineAlignment.Center
							});
						}
					}
					else
					{
						// Names without a placeholder render as "Name: " followed by the editor.
						textBlock.Inlines.Add(new Run(this.Name + ": "));
						textBlock.Inlines.Add(new InlineUIContainer(this.GetParameterView())
						{
							BaselineAlignment = BaselineAlignment.Center
						});
					}

					// The error marker always closes the row and binds to this view model.
					textBlock.Inlines.Add(new InlineUIContainer(new ErrorTextBlock()
					{
						DataContext = this
					})
					{ BaselineAlignment = BaselineAlignment.Center });

					this._view = textBlock;
				}
				return this._view;
			}
		}
	}
}
