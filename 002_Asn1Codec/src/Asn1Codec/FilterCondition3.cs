/*
 * Carries a filter condition (name, value, operator, alias, position and ordinal) on a type that
 * inherits from MIRORELException. Name, alias and position live in the nested ConditionState
 * object, while value, operator and ordinal are plain fields; the getters and setters hide that
 * split from callers. Both constructors apply the same defaults, CopyFrom pulls all six values
 * from another instance, and the short one-letter methods, GetPath and Attach only forward to the
 * named accessors.
 */
namespace Asn1Codec
{
    public class FilterCondition3 : MelmeTro.MIRORELException
    {
        public const string EqualsOperator = "EQUALS";

        private string value;
        private string operatorName;
        private int ordinal;
        /// <summary>
        /// Only the constructors assign this field, and each creates it before touching Name, Alias
        /// or Position, so the accessors always find it set.
        /// </summary>
        private execmodel.ConditionExecutor.ConditionState state;

        /// <summary>
        /// The defaults are an empty name, value and alias, the operator EQUALS, and -1 for both
        /// position and ordinal. The base class gets an empty short message.
        /// </summary>
        public FilterCondition3(string message) : base("", message)
        {
            state = new execmodel.ConditionExecutor.ConditionState();
            state.Name = "";
            value = "";
            operatorName = EqualsOperator;
            state.Alias = "";
            state.Position = -1;
            ordinal = -1;
        }

        /// <summary>
        /// Applies the same defaults as the one-argument constructor, but passes the caller's short
        /// message to the base class.
        /// </summary>
        public FilterCondition3(string shortMessage, string message) : base(shortMessage, message)
        {
            state = new execmodel.ConditionExecutor.ConditionState();
            state.Name = "";
            value = "";
            operatorName = EqualsOperator;
            state.Alias = "";
            state.Position = -1;
            ordinal = -1;
        }

        public void SetPosition(int position)
        {
            state.Position = position;
        }

        public int GetPosition()
        {
            return state.Position;
        }

        public void SetOrdinal(int newOrdinal)
        {
            ordinal = newOrdinal;
        }

        public int GetOrdinal()
        {
            return ordinal;
        }

        public void SetName(string name)
        {
            state.Name = name;
        }

        public string GetName()
        {
            return state.Name;
        }

        public void SetValue(string newValue)
        {
            value = newValue;
        }

        public string GetValue()
        {
            return value;
        }

        public void SetOperator(string newOperator)
        {
            operatorName = newOperator;
        }

        public string GetOperator()
        {
            return operatorName;
        }

        public void SetAlias(string alias)
        {
            state.Alias = alias;
        }

        public string GetAlias()
        {
            return state.Alias;
        }

        /// <summary>
        /// Reads through src's getters, so a null src throws NullReferenceException. Only the
        /// values are copied into this instance's own state object; the state object itself is not
        /// shared.
        /// </summary>
        public void CopyFrom(FilterCondition3 src)
        {
            state.Position = src.GetPosition();
            ordinal = src.GetOrdinal();
            state.Name = src.GetName();
            value = src.GetValue();
            operatorName = src.GetOperator();
            state.Alias = src.GetAlias();
        }

        public void h(string name) { SetName(name); }
        /// <summary>
        /// Returns the condition name; there is no separate path value.
        /// </summary>
        public string GetPath() { return GetName(); }
        public void P(string newValue) { SetValue(newValue); }
        public void J(int position) { SetPosition(position); }
        public void Q(int newOrdinal) { SetOrdinal(newOrdinal); }
        public void T(string newOperator) { SetOperator(newOperator); }
        public void Attach(FilterCondition3 src) { CopyFrom(src); }
    }
}
