using Eii = nsoftware.Sys.Internal.Public.SecHandle;
namespace kwo170n
{
    internal sealed partial class IdeaEncryptor
    {
        /// <summary>
        /// Plain field holder; the constructor leaves every field at its default.
        /// </summary>
        internal sealed class EntryState
        {
            internal bool Flag1;
            internal bool Flag2;
            internal bool Flag3;
            internal bool Flag4;
            internal bool Flag5;
            internal int Number1;
            internal int Number2;
            internal int Number3;
            internal int Number4;
            internal int Number5;
            internal string Text1;
            internal string Text2;
            internal string Text3;
            internal byte[] Data;
            internal object Value;
            internal Eii EiiItem;
            internal HF HfItem;
            internal TY TyItem;
            internal pw PwItem;

            internal EntryState()
            {
            }
        }

        /// <summary>
        /// Plain field holder with no behaviour of its own.
        /// </summary>
        internal sealed class EntryInfo
        {
            internal int Number1;
            internal int Number2;
            internal string Text;
            internal StreamWrapperBase Item;

            internal EntryInfo()
            {
            }
        }
    }
}
