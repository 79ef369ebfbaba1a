/*
 * Holds a parameter's label, state, column and name list in a mutable container, and turns a
 * generated value's hash into an identifier string. ParameterHolder exposes each public field
 * through a get/set pair, so callers may use either path on the same state. IdentifierGenerator
 * also nests two plain holders for error details and a handler reference.
 */
namespace Asn1Codec
{
    using System;

    /// <summary>
    /// Defaults are an empty Label, State Unset, and null Column and Names until the setters run.
    /// </summary>
    public class ParameterHolder : ValueContainerBase
    {
        public ParameterHolder()
            : base()
        {
        }
        
        public string GetText()
        {
            // Returns "" until SetText runs, and null if SetText was given null.
            return Label as string;
        }
        
        public ParameterBinder.ValueState GetState()
        {
            return State;
        }
        
        public EvdeFen.Sql.ColumnInfo GetColumn()
        {
            return Column as EvdeFen.Sql.ColumnInfo;
        }
        
        public TypedList<string> GetNames()
        {
            return Names as TypedList<string>;
        }
        
        public void SetText(string value)
        {
            Label = value;
        }
        
        public void SetState(ParameterBinder.ValueState value)
        {
            State = value;
        }
        
        public void SetColumn(EvdeFen.Sql.ColumnInfo value)
        {
            Column = value;
        }
        
        public void SetNames(TypedList<string> value)
        {
            Names = value;
        }
        
        public string Label = "";

        public ParameterBinder.ValueState State = ParameterBinder.ValueState.Unset;

        public EvdeFen.Sql.ColumnInfo Column = null;

        public TypedList<string> Names = null;
    }

    public class IdentifierGenerator
    {
        public static string GetIdentifier()
        {
            // GetHashCode reduces the value to a 32-bit int, so two distinct values can give the
            // same identifier.
            var hash = MelmeTro.SchedulerOps.ListTasks.CreateGuid().GetHashCode();
            return MelmeTro.MIRORELData.FormatNumber<string>(ref hash, "x") as string;
        }
        
        internal sealed class ErrorContext
        {
            internal ErrorContext()
            {
            }
            internal XmlNamespaceDeclaration Record;
            
            internal OperationInfo Source;
            internal MelmeTro.MIRORELException Error;
        }
        
        /// <summary>
        /// Auto layout lets the runtime order fields freely, so this struct has no fixed memory
        /// layout for native interop.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        internal struct WrapperState
        {
            internal MirorelRequestHandler Content;
        }
    }
}
