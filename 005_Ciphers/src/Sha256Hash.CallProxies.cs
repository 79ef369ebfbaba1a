namespace Ciphers {
    internal sealed partial class Sha256Hash {
        /// <summary>
        /// Both values are boxed and joined by string.Concat, and a null value adds an empty
        /// string.
        /// </summary>
        internal static string ConcatPair<TFirst, TSecond>(TFirst first, TSecond second, char key1, char key2)
        {
            return string.Concat((object)first, (object)second);
        }
    }
}
