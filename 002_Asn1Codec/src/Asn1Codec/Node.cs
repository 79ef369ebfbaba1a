/*
 * Defines the tree nodes that ColumnBuilder walks. Each node holds a value, a kind and column
 * info, and its children are reached through ChildCount and GetChild. Static factories build the
 * four kinds. Subclasses override Clone so that a copy keeps its runtime type. OperationNode also
 * overrides child access so it can serve generated children instead of stored ones.
 */
using EvdeFen.Sql;


namespace Asn1Codec {

	public partial class Node {
		internal enum NodeKind {
			Column,
			Text,
			Group,
			Wrapper,
		}
        protected internal object Value;
		private NodeKind kind;
		internal Node Parent;
		internal int Index;

		/// <summary>
		/// Column-kind node: the supplied column info is kept and later returned by GetColumnInfo.
		/// </summary>
		protected internal Node(object value, EvdeFen.Sql.ColumnInfo columnInfo) {
			p		= new AesGcmCipher.AesGcmEncryptor.GcmEncryptState();
			Value		= value;
			p.N	= columnInfo;
			kind	= NodeKind.Column;
			p.k = new TypedList<Node>();

		}
		/// <summary>
		/// Non-column kinds derive their column info from the value itself and start with an empty
		/// child list.
		/// </summary>
		internal Node(object value, NodeKind nodeKind) {
			p		= new AesGcmCipher.AesGcmEncryptor.GcmEncryptState();
			Value		= value;
			kind	= nodeKind;
			p.N	= new EvdeFen.Sql.ColumnInfo(ColumnVisitor.ConcatToString<object, object>(value, "", 306, 382), ColumnVisitor.ConcatToString<object, object>(value, "", 745, 677));
			p.k = (new TypedList<Node>()) as TypedList<Node>;
		}

		/// <summary>
		/// Leaves Value, kind and children unset. The Clone methods use it and then call CopyFrom
		/// to fill these in.
		/// </summary>
		internal Node() {
			p = new AesGcmCipher.AesGcmEncryptor.GcmEncryptState();
		}
	
		public static Node Wrap(object value, EvdeFen.Sql.ColumnInfo columnInfo) {

			return (new Node(value, columnInfo));

		}

		public static Node CreateText(string value) {
	        return (Node)(new TextNode(value));
	    }
	    
	    
	    /// <summary>
	    /// When index n is above -1, the node reports n children, and each one is generated on
	    /// demand from parent.
	    /// </summary>
	    public static Node CreateIndexed(string value, Node parent, int index) {
		
		return (Node)(new OperationNode(value, parent, index));
	    }
	    
	    
	    /// <summary>
	    /// Index -1 makes the OperationNode use its stored children, so ChildCount and GetChild
	    /// return exactly the nodes passed in.
	    /// </summary>
	    public static Node CreateGroup(string value, Node[] children) {
		
		object group = new OperationNode(value, null, -1);
		foreach (Node child in children) {
		    
		    (group as OperationNode).AddChild(child);
		    
		}
		
		return ((OperationNode)group) as Node;
	    }
	    
	    
	    public static Node CreateUnary(object value, Node child) {

		return (Node)(new WrapperNode(value, child));
	    }
	    
	    
	    public virtual int ChildCount() {

		return (p.k.GetCount());
	    }
	    
	    
	    public virtual Node GetChild(int index) {

		return p.k.Get(index);
	    }
	    
	    
	    public virtual void AddChild(Node child) {

		(p.k).Add(child);
	    }
	
	
		public object GetValue() {
	    	return Value;
		}
	
		public bool IsColumn() {
	    	return kind == NodeKind.Column;
		}
	
		public bool IsText() {
	    	return kind == NodeKind.Text;
		}
	
		public bool IsGroup() {
	    	return kind == NodeKind.Group;
		}
	
		public bool IsWrapper() {
	    	return kind == NodeKind.Wrapper;
		}
	
		public EvdeFen.Sql.ColumnInfo GetColumnInfo() {
	    	return p.N;
		}
	
		public virtual Node Clone() {
	    	object copy = new Node();
	    	(copy as Node).CopyFrom(this);
		return (Node)copy;
		}
	
		protected internal void CopyFrom(Node other) {
		
	    	Value	= other.Value;
	    	p.N	= other.p.N;
	    	kind		= other.kind;
	    	Value	= other.Value;
	    	p.k	= other.p.k;
		}

	}
	internal sealed class TextNode: Node {
		
		protected internal TextNode(object value) : base(value, NodeKind.Text) {}
		
		private TextNode() {}
		
		public override Node Clone() {
			
			object copy = new TextNode();
			((copy) as TextNode).CopyFrom(this);
			return (((TextNode)copy) as Node);
			
		}
	}
	internal sealed partial class OperationNode: Node {
		
	     protected internal OperationNode(object value, Node parent, int index) : base(value, NodeKind.Group) {
		this.Parent = parent;
		this.Index = index;
	    }
	    
	    
	    private OperationNode() {}
	    
	    
	    public override int ChildCount() {
			int count;
	    if (this.Index > -1) {
		
		count = this.Index;
		
	    }
	    else {
		
		count = base.ChildCount();
		
	    }
		
		return count;
	    }
	    
	    
	    /// <summary>
	    /// A generated child is a clone of Parent whose Value is replaced by the index, which later
	    /// becomes an integer path part. Example: Index 3 gives children with values 0, 1 and 2.
	    /// </summary>
	    public override Node GetChild(int index) {
			object result;
	    	if (this.Index > -1) {
		
		object child = this.Parent.Clone();
		(child as Node).Value = index;

		result =  (child as Node );
		
	    	}else {
		
		result =  base.GetChild(index);
		
	    	}
	    
	    return (Node)result;
		
	    }

	    /// <summary>
	    /// Index and Parent are copied as well, so a cloned indexed node still generates the same
	    /// children.
	    /// </summary>
	    public override Node Clone() {
	        object copy = new OperationNode();
	        ((copy as OperationNode)).CopyFrom(this);
	        ((copy as OperationNode)).Index = this.Index;
	        ((copy as OperationNode)).Parent = this.Parent;
	        return ((copy as OperationNode) as Node);
		}
	}
	internal sealed partial class WrapperNode: Node {
			/// <summary>
			/// A wrapper starts with its single child, but CollectColumns treats wrapper nodes as
			/// leaves and does not descend into it.
			/// </summary>
			protected internal WrapperNode(object value, Node child) : base(value, NodeKind.Wrapper) {
	
				this.AddChild(child);

			}

			private WrapperNode() {}

			public override Node Clone() {

				object copy = new WrapperNode();
				(copy as WrapperNode).CopyFrom(this);
				return copy as Node;
			}
	}
}
