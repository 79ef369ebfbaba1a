using System;

namespace SqlFunctions
{
    /// <summary>
    /// The class represents a string queue.
    /// </summary>
    internal class ConfigAccessor
    {
        // Saves string data.
        ObjectList items = new ObjectList();

        public string GetItemText(int c)
        {
            string result;
            // Out-of-range indexes and null items both read as an empty string instead of
            // throwing.
            if (c < 0 || c >= items.GetCount())
            {
                result = "";
            }
            else if (items.GetAt(c) == null)
            {
                result = "";
            }
            else
            {
                result = items.GetAt(c).ToString();
            }

            return result;
        }

        /// <summary>
        /// Saves position data.
        /// </summary>
        /// <param name="c">The position of data.</param>
        /// <returns>0</returns>
        public int SetIntValue(int c)
        {
            // Integers are stored as text and parsed back by ParseItem.
            items.AddItem(c.ToString());
            int result = 0;
            return result;
        } 

        /// <summary>
        /// Saves string data.
        /// </summary>
        /// <param name="c">String data to hold.</param>
        /// <returns>0</returns>
        public int SetStringValue(string c)
        {
            items.AddItem(c);
            int result = 0;
            return result;
        }

        /// <summary>
        /// Gets the number of elements in the queue.
        /// </summary>
        /// <returns>The value of the number of queue elements.</returns> 
        public int GetCount()
        {
            int result = items.GetCount();
            return result;
        }

        /// <summary>
        /// Clears the queue.
        /// </summary>
        public void Clear()
        {
            // Empties the list; the items themselves are not returned.
            items.SetSize(0);
        }

        /// <summary>
        /// Gets the queue elements numeric value of the specified subscript.
        /// </summary>
        /// <param name="c">The subscript.</param>
        /// <returns>The queue elements numeric value.</returns>
        public int ParseItem(int c)
        {
            int result = 0;
            try
            {
                // An empty, out-of-range or non-numeric item yields 0, which cannot be told apart
                // from a stored 0.
                result = int.Parse(GetItemText(c));
            }
            catch (Exception) { return 0; }
            return result;
        }

        /// <summary>
        /// Gets the queue element index of the specified value.
        /// </summary>
        /// <param name="c">The specified value.</param>
        /// <returns>The index value of a queue element..</returns>
        public int IndexOfValue(string c)
        {
            return items.IndexOf(c);
        }
    }
}
