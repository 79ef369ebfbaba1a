/*
 * Thrown by ListEnumerator.NextItem when the cursor has passed the last item or no list is set.
 */
using System;

namespace SqlFunctions
{ 
internal sealed class NoMoreElementsException: Exception 
{
  internal NoMoreElementsException() : base("No more elements.") {
  }
}
}
