namespace MelmeTro.src {
    internal sealed partial class parseConnectionString_mirorel {
        internal sealed class OperandHolder {
            internal execmodel.IOperand Operand;
        }
    }
}
