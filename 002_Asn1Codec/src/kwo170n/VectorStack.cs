using System.Collections;
using System.Collections.Generic;
namespace kwo170n
{
/// <summary>
/// Last-in, first-out stack over an ObjectVector list; the top is the last index.
/// </summary>
internal sealed class VectorStack
{
    public VectorStack()
    {
    }
    public void a(object item)
    {
        ListAddProxy.R<object, ArrayList>(items, item, 289, 322);
    }
    /// <summary>
    /// Pops the top item; throws CodedException with code e when empty.
    /// </summary>
    public object Q()
    {
        if (w())
        {
            throw new CodedException(e, "Stack is empty.");
        }
        int index = J() - 1;
        object obj = items.r(index);
        int index2 = J() - 1;
        items.je(index2);
        return obj;
    }
    public object T()
    {
        if (w())
        {
            throw new CodedException(e, "Stack is empty.");
        }
        int index = J() - 1;
        return items.r(index);
    }
    public int J()
    {
        return items.v();
    }
    public bool w()
    {
        return J() == 0;
    }
    public void N()
    {
        RXH.a<ArrayList>(items, 264, 372);
    }
    /// <summary>
    /// Depth 0 is the top; no range check is made here, so depth must be below the count.
    /// </summary>
    public object m(int depth)
    {
        int index = J() - depth - 1;
        return items.r(index);
    }
    private ObjectVector items = new ObjectVector();
    public const int e = 3501;
    internal sealed class j
    {
        internal int t;
        internal int v;
        internal int P;
    }
}
}
