using System;

namespace kwo170n
{
    /// <summary>
    /// Describes an expression given by its text.
    /// </summary>
    public class Egu : ERE
    {
        #region Fields

        private EdY.SharedText _text = new EdY.SharedText();

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Egu"/> class.
        /// </summary>
        /// <param name="newText">
        /// A clause text.
        /// </param>
        /// <param name="physicalTable">
        /// A parent physical table.
        /// </param>
        public Egu(string newText, njv physicalTable) : base(physicalTable)
        {
            _text.F = newText;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Egu"/> class.
        /// </summary>
        /// <param name="physicalTable">
        /// A parent physical table.
        /// </param>
        private Egu(njv physicalTable) : base(physicalTable)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the text of the expression.
        /// </summary>
        /// <value>String value.</value>
        public string T() => _text.F as string;
        /// <summary>
        /// Requests visitor to Visit expression tree.
        /// </summary>
        /// <param name="visitor">Visitor which visits expression tree.</param>
        public override void WG(nSg visitor)
        {
        }

        /// <summary>
        /// Creates a copy of this expression.
        /// </summary>
        /// <returns>
        /// Returns a copy of this expression.
        /// </returns>
        public override object nY()
        {
            // The private constructor gives an empty shell; WM then copies the parent table link
            // and the text.
            ERE value = new Egu(null);
            (value as Egu).WM(this);
            return (value as Egu);
        }

        /// <summary>
        /// Initializes a copy of specified baseExpression.
        /// </summary>
        /// <param name="baseExpression">The original expression.</param>
        protected override void WM(ERE baseExpression)
        {
            // The base state is copied first, and the text is then taken from the source, so both
            // parts match the original.
            base.WM(baseExpression);

            var csExpression = (Egu)baseExpression;
            _text.F = (csExpression as Egu)._text.F as string;
        }

        #endregion
    }
}
