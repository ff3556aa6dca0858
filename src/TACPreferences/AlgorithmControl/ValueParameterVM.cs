/*
 * Base for parameter view models edited as text. Subclasses convert the stored value in ParseValue
 * and check edits in Validate. Every change to CurrentValue recomputes Error, and blank text is
 * rejected before Validate runs.
 */
namespace TACPreferences
{
    using System.Windows;
    using TACLibrary;
    using TACLibrary.Config;

    public abstract class ValueParameterVM : ParameterBaseVM
    {
        protected string _currentValue;

        protected abstract string ParseValue(string value);

        protected abstract string Validate();

        public ValueParameterVM(TACAlgorithmParameter parameter)
            : base(parameter)
        {
            // ParseValue runs from this constructor, before subclass constructor bodies. If it
            // returns null, the setter returns early because _currentValue is already null, so
            // Error is not computed here.
            CurrentValue = ParseValue(parameter.CurrentValue);
        }

        public string CurrentValue
        {
            get { return _currentValue; }
            set
            {
                if (_currentValue == value) return;

                _currentValue = value;

                OnPropertyChanged("CurrentValue");

                string result = OnVerify();
                if (Error != result)
                {
                    Error = result;
                }
            }
        }

        protected override string OnVerify()
        {
            if (string.IsNullOrWhiteSpace(_currentValue))
            {
                return "Enter a value";
            }

            return Validate();
        }

        public override FrameworkElement CreateParameterView()
        {
            return new StringParameterView();
        }
    }
}
