/*
 * Edits a floating-point algorithm parameter as text. The stored value is read with
 * Utils.ParseFloat_EN and shown formatted in the current culture. Validate checks edits against
 * Min and Max, and GetParameter writes a clone back formatted with Utils.EnglishCulture.
 */
namespace TACPreferences
{
    using TACLibrary;
    using TACLibrary.Config;

    public class FloatValueParameterVM : ValueParameterVM
    {
        public FloatValueParameterVM(TACAlgorithmParameter parameter)
            : base(parameter)
        {

        }

        /// <summary>
        /// Parses with float.TryParse in the current culture, which is how ParseValue and
        /// SetToDefault format the text. With Min 0 and Max 1, an input of 2 returns "Value cannot
        /// be greater than 1"; null means valid.
        /// </summary>
        protected override string Validate()
        {
            float d;
            if (!float.TryParse(CurrentValue, out d))
            {
                return "Invalid number";
            }

            if (Min.HasValue)
            {
                if (d < Min.Value)
                {
                    return "Value cannot be less than " + Min.Value;
                }
            }

            if (Max.HasValue)
            {
                if (d > Max.Value)
                {
                    return "Value cannot be greater than " + Max.Value;
                }
            }

            return null;
        }

        public override void SetToDefault()
        {
            var val = Utils.ParseFloat_EN(DefaultString);

            if (val.HasValue)
            {
                CurrentValue = val.Value.ToString();
            }
            else
            {
                CurrentValue = null;
            }
        }

        protected override string ParseValue(string value)
        {
            var num = Utils.ParseFloat_EN(value);
            if (num.HasValue)
            {
                return num.ToString();
            }
            return null;
        }

        /// <summary>
        /// Works on a clone so the original parameter is untouched. Text that does not parse stores
        /// null rather than the raw text.
        /// </summary>
        public override TACAlgorithmParameter GetParameter()
        {
            var parameter = _parameter.Clone();
            float val;
            if (float.TryParse(CurrentValue, out val))
            {
                parameter.CurrentValue = val.ToString(Utils.EnglishCulture);
            }
            else
            {
                parameter.CurrentValue = null;
            }

            return parameter;
        }
    }
}
