/*
 * Pairs a raw data array with one ColumnBuffer per parameter. Allocate fills the parameter slots,
 * Clear drops them but keeps Data, and Copy makes an independent duplicate.
 */
namespace SqlFunctions
{
    internal class ParameterBuffer
    {
        public byte[] Data;

        public ColumnBuffer[] Parameters;

        /// <summary>
        /// Replaces any earlier array. A count of 0 leaves an empty array, so IsUnallocated is then
        /// false, while a negative count throws.
        /// </summary>
        public void Allocate(int count)
        {
            this.Parameters = new ColumnBuffer[count];
            for (int index = 0; index < count; index++)
            {
                this.Parameters[index] = new ColumnBuffer();
            }
        }

        public void Clear()
        {
            this.Parameters = null;
        }

        public bool IsUnallocated()
        {
            bool result = this.Parameters == null;
            return (result);
        }

        /// <summary>
        /// Data is copied into a new array, so later changes to either copy's bytes don't show in
        /// the other. Each parameter carries over only its type, encoding, data length and data
        /// offset.
        /// </summary>
        public ParameterBuffer Copy()
        {
            ParameterBuffer copy = new ParameterBuffer();
            ParameterBuffer result;
            bool isNull = this.Data == null;
            if (!isNull)
            {
                copy.Data = new byte[this.Data.Length];
                SystemHelper.CopyArray(this.Data, 0, copy.Data, 0, this.Data.Length);
            }

            isNull = this.Parameters == null;
            if (!isNull)
            {
                copy.Allocate(this.Parameters.Length);
                for (int index = 0; index < this.Parameters.Length; index++)
                {
                    copy.Parameters[index].columnType = this.Parameters[index].columnType;
                    copy.Parameters[index].encoding = this.Parameters[index].encoding;
                    copy.Parameters[index].dataLength = this.Parameters[index].dataLength;
                    copy.Parameters[index].dataOffset = this.Parameters[index].dataOffset;
                }
            }

            result = copy;
            return (result);
        }
    }
}
