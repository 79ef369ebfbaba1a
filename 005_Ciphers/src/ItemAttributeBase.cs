/*
 * Gives default behaviour to attribute sources that hold at most one value per name. Counting,
 * indexed reads and list reads are all built on ResolveValue. Writes made through SetAttribute and
 * TryAddAttribute go to AppendValue and swallow its exceptions. A subclass supports reads or
 * writes by overriding ResolveValue or AppendValue.
 */
using MelmeTro;
using MelmeTro.BeldeVio;
using System;
using System.Collections;
namespace Ciphers
{
    /// <summary>
    /// Base attribute source whose single-value reads fall back to GetAttr and whose unsupported
    /// operations throw MIRORELException naming DynamicTempName.
    /// </summary>
    class ItemAttributeBase : AnnotationSource
    {
internal IServiceHost Source;
internal FeedContext Request;
internal FeedContext Item;
internal IServiceHost Holder;
internal FeedContext Target;
internal MIRORELOperation Operation;
internal FeedContext Cache;
internal FeedContext Info;
public override int CountValuesFor(string e, bool k){
	// The count is 1 when ResolveValue returns non-null and 0 otherwise. Exceptions from
	// ResolveValue propagate here, unlike in ResolveValues.
	int n = 1;
	if (ResolveValue(e, k) == null)
	{
		n = 0;
	}
	return n;
}
public override ObjectList FindMatching(string e, bool k){
	return new ObjectList();
}
public override void PutAttribute(string e, string k){
}
public override void ClearAttribute(string e, string k){
}
public override ArgumentTable GetAttributes(){
	return new ArgumentTable();
}
/// <summary>
/// Only appears in exception messages. Subclasses overwrite it in their constructor, for example
/// with "_httpheaders".
/// </summary>
public string DynamicTempName = "_dyntemp";
public override string ResolveValueAt(string e, bool k, int n){
	object o;
	// Indexing is one-based with a single slot, so any other n, including 0, throws.
	if (n == 1)
	{
		o = ResolveValue(e, k);
	}
	else
	{
		throw new MIRORELException("mirorel:item", IdleFilter.ConcatStrings<string, string, string, string>("Invalid index, there is only a single value for the attribute ", e, " in item ", this.DynamicTempName, 402, 433));
	}
	return (string)o;
}
public override void CopyFrom(AnnotationSource e, bool k){
	throw new MIRORELException("mirorel:item", ListFeeds.ConcatStrings<string, string>("CopyFrom operation is not supported by ", this.DynamicTempName, 813, 854));
}
public override string ResolveValue(string e, bool k){
	throw new MIRORELException("mirorel:item", ListFeeds.ConcatStrings<string, string>("getAttr operation is not supported by ", this.DynamicTempName, 828, 839));
}
public override void AppendValue(string e, string k){
	throw new MIRORELException("mirorel:item", ListFeeds.ConcatStrings<string, string>("setAttr operation is not supported by ", this.DynamicTempName, 14, 117));
}
public override ObjectList ResolveValues(string e, bool k){
	ArrayList arrayList = new ObjectList();
	object value = null;
	// Any exception, including the base class's unsupported-read throw, is swallowed, so an
	// unsupported read yields null instead of an error.
	try
	{
		value = ResolveValue(e, k);
	}
	catch (Exception)
	{
	}
	if (value as string != null)
	{
		FinallyElement.AppendItem<object, ArrayList>(arrayList as ObjectList, value as string, 166, 'ã');
	}
	else
	{
		// Returns null, not an empty list, when no string value exists, so callers must check for
		// null.
		arrayList = null;
	}
	return arrayList as ObjectList;
}
public override void SetAttribute(string e, ObjectList k){
	// Only the first item is written. A null or empty list does nothing, and failures are ignored.
	if (k != null && k.GetCount() > 0)
	{
		try
		{
			AppendValue(e, (string)k.ItemAt(0));
		}
		catch (Exception)
		{
		}
	}
}
public override void SetAttribute(string e, string k){
	try
	{
		AppendValue(e, k);
	}
	catch (Exception)
	{
	}
}
public override void ReplaceAttribute(string e, string k){
	throw new MIRORELException("mirorel:item", ListFeeds.ConcatStrings<string, string>("AppendAttr operation is not supported by ", this.DynamicTempName, 127, 4));
}
/// <summary>
/// Returns true only when AppendValue does not throw, so with the base AppendValue the result is
/// always false.
/// </summary>
public override bool TryAddAttribute(string e, string k){
	try
	{
		AppendValue(e, k);
		return true;
	}
	catch (Exception)
	{
	}
	return false;
}
/// <summary>
/// Always returns null for any name, without consulting ResolveValue.
/// </summary>
public override string GetAttribute(string e){
	string value = null;
	return value;
}
public override void RemoveAttribute(string e){
	throw new MIRORELException("mirorel:item", ListFeeds.ConcatStrings<string, string>("ClearAttr operation is not supported by ", this.DynamicTempName, 342, 301));
}
    }
}
