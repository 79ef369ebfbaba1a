/*
 * Declares calls that process a numbered step with text and that finish a step.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface IIntStore
    {
        void ProcessStep(int step, string text);
        void FinishStep(int step);
    }
}
