/*
 * Edits an integer algorithm parameter as text, on the same path as the float editor: the stored
 * value is read with Utils.ParseInt_EN, edits are checked against Min and Max, and a clone is
 * written back in Utils.EnglishCulture format.
 */
namespace TACPreferences
{
    using TACLibrary;
    using TACLibrary.Config;

    public class IntValueParameterVM : ValueParameterVM
    {
        public IntValueParameterVM(TACAlgorithmParameter parameter)
            : base(parameter)
        {

        }

        /// <summary>
        /// Text such as "2.5" fails int.TryParse and returns "Invalid Integer" before any range
        /// check. With Min 1, an input of 0 returns "Value cannot be less than 1".
        /// </summary>
        protected override string Validate()
        {
            int d;
            if (!int.TryParse(CurrentValue, out d))
            {
                return "Invalid Integer";
            }

            if (Min.HasValue)
            {
                if (d < Min.Value) return "Value cannot be less than " + Min.Value;
            }

            if (Max.HasValue)
            {
                if (d > Max.Value) return "Value cannot be greater than " + Max.Value;
            }

            return null;
        }

        public override void SetToDefault()
        {
            var val = Utils.ParseInt_EN(DefaultString);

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
            var num = Utils.ParseInt_EN(value);
            if (num.HasValue)
            {
                return num.ToString();
            }
            return null;
        }

        /// <summary>
        /// Unparseable text, including digits beyond the int range, is stored as null on the
        /// returned clone.
        /// </summary>
        public override TACAlgorithmParameter GetParameter()
        {
            var parameter = _parameter.Clone();
            int val;
            if (int.TryParse(CurrentValue, out val))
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
