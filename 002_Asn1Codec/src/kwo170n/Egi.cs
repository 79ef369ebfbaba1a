namespace kwo170n
{
    /// <summary>
    /// Describes a field.
    /// </summary>
    public sealed class Egi : EFg, ISqlVisitable
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Egi"/> class.
        /// </summary>
        public Egi() : base("*")
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Egi"/> class.
        /// </summary>
        /// <param name="physicalTable">
        /// A parent physical table.
        /// </param>
        public Egi(StatementTable physicalTable) : base(physicalTable, "*")
        {
        }

        #endregion

        #region Overriden methods

        /// <summary>Determines whether the specified name is the asterisk.</summary>
        /// <param name="name">The name to compare.</param>
        /// <returns><c>true</c> if the name is the asterisk; otherwise, <c>false</c>.</returns>
        public override bool Equals(string name)
        {
            // Null or empty names never match the asterisk.
            if (StringTools.jd(name))
            {
                return false;
            }

            return StringEqualsProxy.Q<string, string>(name, "*", 160, 154);
        }

        public override bool np()
        {
            return false;
        }

        /// <summary>
        /// The all-columns field has no constant value, so it reports the shared null constant.
        /// </summary>
        public override SqlLiteral nn() => SqlLiteral.L();

        /// <summary>
        /// Creates a copy of this expression.
        /// </summary>
        /// <returns>
        /// Returns a copy of this expression.
        /// </returns>
        public override object nY()
        {
            // The copy keeps the same parent table, then takes the remaining state from this
            // instance.
            var field = new Egi(dpo);
            field.WF(this);
            return field;
        }

        #endregion
    }
}
