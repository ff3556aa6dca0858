/*
 * Edits a text algorithm parameter with no conversion. The stored value, the default and the
 * edited text all pass through unchanged, and any non-blank text is valid because the base class
 * already rejects blank input.
 */
namespace TACPreferences
{
    using TACLibrary.Config;

    public class StringValueParameterVM : ValueParameterVM
    {
        public StringValueParameterVM(TACAlgorithmParameter parameter)
            : base(parameter)
        {

        }

        public override TACAlgorithmParameter GetParameter()
        {
            var parameter = _parameter.Clone();
            parameter.CurrentValue = CurrentValue;
            return parameter;
        }

        public override void SetToDefault()
        {
            CurrentValue = DefaultString;
        }

        protected override string ParseValue(string value)
        {
            return value;
        }

        protected override string Validate()
        {
            return null;
        }
    }
}
