/*
 * Orders feed items by a list of attribute keys, for use wherever a non-generic IComparer is
 * taken. The constructor receives three parallel arrays: attribute names, an ascending flag per
 * name, and a type code per name drawn from the Date, Text, TextNoCase and Numeric constants.
 * Compare hands off to CompareItems. CompareItems walks the keys in order and returns the first
 * non-zero result, so later keys only break ties left by earlier ones.
 */
using System;
using System.Collections;
using MelmeTro;
using EvdeFen.Sql;
using MelmeTro.Formatters;
using MelmeTro.includes;

namespace Asn1Codec
{
public partial class ItemComparer : IComparer
{
    /// <summary>
    /// All three arrays are indexed together by key position. order and defs must therefore be at
    /// least as long as sort1, or CompareItems indexes past their end.
    /// </summary>
    public ItemComparer(string[] sort1,  bool[] order, int[] defs)
    {
        sort = sort1;
        asc = order;
        type = defs;
    }

    /// <summary>
    /// A MIRORELException raised while comparing becomes -1, so the first argument is then treated
    /// as the smaller one. Other exceptions are not caught here.
    /// </summary>
    public int Compare(object o1, object o2)
    {
        try
        {
            return CompareItems(o1, o2);
        }
        catch (MIRORELException ex)
        {
            return -1;
        }
    }

    private int CompareItems(object o1, object o2)
    {
        // d1, d2, f1 and f2 are only outputs of TryParse and are reused across keys; their
        // starting values are never read.
        DateTime d1 = default(DateTime);
        DateTime d2 = default(DateTime);
        float f1 = default(float);
        float f2 = default(float);
        int ret = 0;
        if (o1 != null && o2 != null)
        {
            // Example: keys {rss:pubdate, rss:title} with asc {true, false}. If both dates parse
            // and are equal, ret stays 0 and the titles are compared next, with that result
            // negated.
            for (int i = 0; i < sort.Length; ++i)
            {
                Object a1 = ((MIRORELItem) o1).GetAttr(sort[i]);
                Object a2 = ((MIRORELItem) o2).GetAttr(sort[i]);
                if (a1 != null && a2 != null)
                {
                    // A type code outside the four constants matches no case. ret then keeps the 0
                    // left by the previous key, so such a key never decides the order.
                    switch (type[i])
                    {
                        // A value that parses as a date ranks above one that does not, so ret is 1
                        // when only a1 parses. Two unparsable values compare equal.
                        case Date:
                        {
                            if (DateTime.TryParse(a1 as string, out d1) && DateTime.TryParse((string) a2, out d2))
                            {
                                ret = DateTime.Compare(d1, d2);
                            }
                            else
                            {
                                if (DateTime.TryParse(a1 as string, out d1))
                                {
                                    ret = 1;
                                }
                                else
                                {
                                    if (DateTime.TryParse((string) a2, out d2))
                                    {
                                        ret = -1;
                                    }
                                    else
                                    {
                                        ret = 0;
                                    }
                                }
                            }
                            break;
                        }
                        
                        case Text:
                        {
                            ret = SetElement.CompareValues(a1 as string, (string) a2, '°', 210);
                            break;
                        }

                        case TextNoCase:
                        {
                            ret = SetElement.CompareValues(MelmeTro.includes.infoModal_rst.GetPathPart(a1 as string, 604, 619), MelmeTro.includes.infoModal_rst.GetPathPart((string) a2, 495, 472), '\u0326', 836);
                            break;
                        }

                        // Numeric keys compare as float. As with dates, a parsable number ranks
                        // above an unparsable one, e.g. "3" against "abc" gives 1.
                        case Numeric:
                        {
                            if (float.TryParse(a1 as string, out f1) && float.TryParse((string) a2, out f2))
                            {
                                if (f1 > f2)
                                {
                                    ret = 1;
                                }
                                else
                                {
                                    if (f1 == f2)
                                    {
                                        ret = 0;
                                    }
                                    else
                                    {
                                        ret = -1;
                                    }
                                }
                            }
                            else
                            {
                                if (float.TryParse(a1 as string, out f1))
                                {
                                    ret = 1;
                                }
                                else
                                {
                                    if (float.TryParse((string) a2, out f2))
                                    {
                                        ret =  -1;
                                    }
                                    else
                                    {
                                        ret = 0;
                                    }
                                }
                            }
                            break;
                        }
                    }
                }
                else
                {
                    // At least one attribute is missing here. A present string ranks above a
                    // missing value, a missing value ranks below a present one, and two missing
                    // values compare equal.
                    if ((a1 is string) && a2 == null)
                    {
                        ret = 1;
                    }
                    else
                    {
                        if (!(a1 is string) && (a2 != null))
                        {
                            ret = -1;
                        }
                        else
                        {
                            ret = 0;
                        }
                    }
                }

                // The sign is flipped after the per-type result is found, so for descending keys
                // the missing-value and unparsable-value rules above are reversed as well.
                if (asc[i] == false)
                {
                    ret *= -1;
                }

                // Returning on the first non-zero result makes the ordering lexicographic: a later
                // key is consulted only while every earlier key ties.
                if (ret != 0)
                {
                    return ret;
                }
            }
        }
        else
        {
            // When either item itself is null, no attributes are read. A null item sorts first,
            // and this case ignores the asc flags.
            if (o1 == null && o2 != null)
            {
                ret = -1;
            }
            else
            {
                if (o1 != null && o2 == null)
                {
                    ret = 1;
                }
                else
                {
                    ret = 0;
                }
            }
        }

        return ret;
    }

    /// <summary>
    /// sort, asc and type hold the constructor's arrays by reference, so changes the caller makes
    /// to those arrays affect later comparisons.
    /// </summary>
    string[] sort;
    bool[] asc;
    int[] type;
    /// <summary>
    /// Type codes expected in the type array; any other value is treated as described above.
    /// </summary>
    public const int Date = 1;
    public const int Text = 2;
    public const int TextNoCase = 3;
    public const int Numeric = 4;
}
}
