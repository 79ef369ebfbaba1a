/*
 * Keeps a name, an address, an alias and an integer flags value, with a getter and setter for
 * each, a quoted display form, equality, hashing and cloning. Name, alias and flags live in a
 * ConditionExecutor.ConditionState object while the address is a plain field.
 */
namespace Asn1Codec
{
    internal sealed class FilterCondition2 : KeyBase
    {
        public const int ModeNone = 0;
        public const int ModeAscending = 1;
        public const int ModeDescending = 2;
        private string address;
        private execmodel.ConditionExecutor.ConditionState state;

        public FilterCondition2() : this("", "", "", 0)
        {
        }

        public FilterCondition2(string address) : this("", address, "", 0)
        {
        }

        public FilterCondition2(string address, int flags) : this("", address, "", flags)
        {
        }

        /// <summary>
        /// Each shorter constructor lands here with "" for missing strings and 0 for flags; the
        /// defaults set first are then overwritten by the arguments.
        /// </summary>
        public FilterCondition2(string name, string address, string alias, int flags)
        {
            this.state = new execmodel.ConditionExecutor.ConditionState();
            this.state.Name = "";
            this.address = "";
            this.state.Alias = "";
            this.state.Position = 0;
            this.state.Name = name;
            this.address = address;
            this.state.Alias = alias;
            this.state.Position = flags;
        }

        public string GetText4()
        {
            return state.Name;
        }

        public string GetOperator()
        {
            return address;
        }

        public string GetValueText()
        {
            return state.Alias;
        }

        public int GetPassword()
        {
            return state.Position;
        }

        public void SetText(string value)
        {
            state.Name = value;
        }

        public void SetOperator(string value)
        {
            address = value;
        }

        public void SetValueText(string value)
        {
            state.Alias = value;
        }

        public void SetFlags(int value)
        {
            state.Position = value;
        }

        public string ToDisplayString()
        {
            // A name of positive measured length is put in double quotes before the address in
            // angle brackets, so name N and address x@y give "N" <x@y>; otherwise only the address
            // is returned.
            if (ValueHelper.MeasureStringLength<string>(state.Name, 819, 806) > 0)
            {
                string[] parts = new string[5];
                parts[0] = "\"";
                parts[1] = state.Name;
                parts[2] = "\" <";
                parts[3] = address;
                parts[4] = ">";
                return MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(parts, 10, 23);
            }
            return address;
        }

        public override bool Equals(object obj)
        {
            FilterCondition2 other = obj as FilterCondition2;
            if (other == null)
            {
                return false;
            }
            // Name and alias are ignored, so only the address and flags decide equality, the same
            // two values GetHashCode combines.
            return MelmeTro.unauth_rst.StringsEqual<string, string>(address, other.GetOperator(), 507, 390) && state.Position == other.GetPassword();
        }

        public override int GetHashCode()
        {
            return ((address == null ? 0 : address.GetHashCode()) * 31) ^ state.Position;
        }

        public override object Clone()
        {
            FilterCondition2 copy = (FilterCondition2)MemberwiseClone();
            // MemberwiseClone carries the state field over as it stands, so it is replaced with
            // the result of state.Copy().
            copy.state = state.Copy();
            return copy;
        }
    }
}
