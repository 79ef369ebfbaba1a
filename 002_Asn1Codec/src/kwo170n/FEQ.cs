/*
 * Declares two abstract base classes that hold state and declare members for subclasses to
 * implement. QueryNodeBase keeps flags, counters, positions and several GrowableByteBuffer fields,
 * and QueryClauseBase adds more buffers and abstract write, create and visit methods. Neither
 * constructor does anything beyond passing the source object up to ComponentCore. No code here
 * reads or writes the fields, so their use and order rest with derived classes.
 */
using System;
using System.Runtime.InteropServices;
namespace kwo170n
{
	internal abstract class QueryNodeBase : ComponentCore
	{
		/// <summary>
		/// Auto layout lets the runtime reorder the two fields, and the interop marshaller refuses
		/// such structs, so this entry cannot be passed to unmanaged code.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		internal struct DataAccessEntry
		{
			internal execmodel.IDataAccessExt DataAccess;
			/// <summary>
			/// A default-initialized entry has a null DataAccess and Enabled set to false.
			/// </summary>
			internal bool Enabled;
		}
		internal ObjectVector RootNode;
		internal bool IsOpen;
		internal GrowableByteBuffer FirstPart;
		internal GrowableByteBuffer SecondPart;
		internal GrowableByteBuffer ThirdPart;
		internal bool IsClosed;
		internal StreamWrapperBase Options;
		internal bool IsTrimmed;
		internal int Depth;
		internal bool IsBuilt;
		internal GrowableByteBuffer ExtraPart;
		internal long StartPosition;
		internal int Index;
		internal long EndPosition;
		internal bool IsStarted;
		internal bool IsIgnored;
		internal bool IsNested;
		internal GrowableByteBuffer NamePart;
		internal GrowableByteBuffer PrefixPart;
		internal GrowableByteBuffer KeyPart;
		internal GrowableByteBuffer MiddlePart;
		internal bool IsVisible;
		internal bool IsQuoted;
		internal bool IsActive;
		internal bool IsAliased;
		internal int Count;
		internal bool IsNegated;
		internal GrowableByteBuffer DefaultPart;
		public abstract void Apply(string name,string value,string[] arguments);
		/// <summary>
		/// The source goes unchanged to the ComponentCore base constructor; this type adds no setup of its
		/// own.
		/// </summary>
		public QueryNodeBase(object source) : base(source)
		{
		}
	}
	internal abstract class QueryClauseBase : QueryNodeBase
	{
		internal GrowableByteBuffer LeadingPart;
		internal FRB IdentifierLeft;
		internal GrowableByteBuffer KeywordLeft;
		internal GrowableByteBuffer KeywordRight;
		internal int Position;
		internal int Offset;
		internal bool RestrictOuter;
		public abstract void WriteText(string text);
		public abstract void WriteColumn(string p0,string p1,string p2,int p3,int p4,string p5,string p6,string p7,bool p8);
		public abstract FEa CreateElement(string name);
		public abstract void WriteJoin(string p0,string p1,string p2,string p3,string p4,string p5,int p6,int p7);
		public abstract void WriteKeyword(string keyword);
		public abstract void WriteOperator(string op);
		public abstract void WriteFunction(string name);
		/// <summary>
		/// The compiler picks between the two Visit overloads by the argument's static type, so a
		/// null argument must be cast to one of the two types.
		/// </summary>
		public abstract void Visit(ObjectVector node);
		public abstract void Visit(FRS node);
		public abstract void WriteElement(FEa element,bool p1,bool p2);
		public QueryClauseBase(object source) : base(source)
		{
		}
		internal sealed class ClauseState
		{
			internal int Position;
			internal int Counter;
			internal int Offset;
			internal int Limit;
			internal GrowableByteBuffer WhereClause;
			internal FpS Columns;
			internal FpS CurrentTable;
			internal int Level;
			internal RER Map;
			internal int Index;
			/// <summary>
			/// The internal constructor leaves every field at its default, so the ints start at
			/// zero and the references start as null.
			/// </summary>
			internal ClauseState()
			{
			}
		}
	}
}
