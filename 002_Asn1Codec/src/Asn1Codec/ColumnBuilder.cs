/*
 * Turns a tree of nodes supplied by a subclass into a flat, ordered array of column descriptors.
 * Each column's name is built from the node values joined into a path. ExpandColumns asks
 * CountColumns for the number of top-level nodes and has BuildNode create each one. CollectColumns
 * then walks each node depth first, extending the path at every level. The settings applied
 * through ApplyOption live in a private BuildOptions instance. They decide whether text and group
 * nodes are descended into and how path parts are joined, so they must be set before columns are
 * expanded.
 */
using System;
using System.Collections;
using EvdeFen.Sql;
using MelmeTro;
using MelmeTro.help.odata;
using MelmeTro.includes;

namespace Asn1Codec {

	public abstract class ColumnBuilder {

        /// <summary>
        /// Four option names are handled, and a name matching no branch leaves the options
        /// unchanged. The FlattenArrays text is parsed here, so its format errors surface from this
        /// call.
        /// </summary>
        public void ApplyOption(string name, string value) {

            if (StringUtil.ru("PeriodsSeparator", name)) {

                (options).Separator = StringUtil.rj(value, ".");
            
            }else if (StringUtil.ru("FlattenObjects", name)) {
            
            	(options).FlattenObjects = StringUtil.rg(value, false);
        }else if (StringUtil.ru("FlattenArrays", name)) {
            
            	(options).FlattenArrays = ParseFlattenArrays(value);
            }else if (StringUtil.ru("FullNameSyntax", name)) {
               
                (options).Period = StringUtil.rj(value, "Period");

            }
        }

	
		/// <summary>
		/// Passes a null table, so subclasses' CountColumns and BuildNode must accept null when
		/// columns are requested this way.
		/// </summary>
		public ColumnInfo[] GetColumns() {
			
			return this.ExpandColumns(null);
			
		}
	
	
		public ColumnInfo[] ExpandColumns(EvdeFen.Sql.SqlTable table) {
    		int count		= this.CountColumns(table);
    		object columns		= new TypedList<ColumnInfo>();
    
    		for (int i = 0; i < count; i++) {
    			
    			AddAll(columns as TypedList<ColumnInfo>, this.ExpandNode(table, i));

    		}
    
    		// Columns are gathered with ordinal -1, and this pass rewraps each one with its
    		// position in the combined list. Example: if node 0 expands to two columns and node 1
    		// to one, the ordinals are 0, 1 and 2.
    		for (int i = 0; i < (columns as TypedList<ColumnInfo>).GetCount(); i++) {

				(columns as TypedList<ColumnInfo>).SetAt(i, new ColumnInfo(i, (columns as TypedList<ColumnInfo>).Get(i)));

			}
    		return (columns as TypedList<ColumnInfo>).ToArray();
	
	}
	private ColumnInfo[] ExpandNode(EvdeFen.Sql.SqlTable table, int index) {
			
			return (this.CollectColumns(new object[0], this.BuildNode(table, index)));
	}
	
	
	/// <summary>
	/// The node's value is appended to the path first, so a leaf's column name includes every
	/// ancestor value and its own. Text nodes are descended into only when FlattenObjects is on,
	/// and group nodes only when a FlattenArrays table exists. Column and wrapper nodes, and any
	/// node whose branch is off, each end the walk as one column.
	/// </summary>
	private ColumnInfo[] CollectColumns(object[] path, Node node) {
	    
	    object columns		= new TypedList<ColumnInfo>();
	    
	    object nodePath	= AppendToPath(path, node.GetValue());

	    if (options.FlattenObjects && node.IsText()) {
		
    		int count = node.ChildCount();
		for (int i = 0; i < count; i++) {
	    		
		    AddAll(columns as TypedList<ColumnInfo>, this.CollectColumns(nodePath as object[], node.GetChild(i)));
		    
		}
		
	    }
	    else if (options.FlattenArrays != null &&  node.IsGroup()) {
			
			int count		= GetFlattenCount(nodePath as object[], node);
			
		for (int i = 0; i < count; i++) {
			
		    AddAll(columns as TypedList<ColumnInfo>, this.CollectColumns(nodePath as object[], node.GetChild(i)));
		    
		}
		
	    }
	    else {
		
			// The built path is passed as both name arguments, while the table name and alias come
			// from the node's own column info. The -1 is a placeholder ordinal that ExpandColumns
			// replaces.
			string columnName		= BuildPath(nodePath as object[]);
			object info		= node.GetColumnInfo();
			(columns as TypedList<ColumnInfo>).Add(new ColumnInfo(-1, (info as ColumnInfo).GetTableName(), (info as ColumnInfo).GetTableAlias(), columnName, columnName, (info as ColumnInfo)));

	    }

		return (columns as TypedList<ColumnInfo>).ToArray();
	}
	
	
	/// <summary>
	/// A count configured for this path's key takes precedence. A value of -1, whether stored or
	/// left because the key is missing, falls back to the node's actual child count, and negative
	/// results clamp to 0. Example: a table holding 2 for a group with five children yields only
	/// two child columns.
	/// </summary>
	private int GetFlattenCount(object[] path, Node node) {

		string key		= infoModal_rst.GetPathPart<string>(BuildPath(path), 715, 764);
		int count			= -1;
		
		if (options.FlattenArrays != null && uiInputBox_rst.HasKey<Hashtable, object>(options.FlattenArrays, key, 330, 373)) {
		    
		    count = (options.FlattenArrays).Get2(key);
		    
		}
		
		if (count == -1) {
		    
		    count = node.ChildCount();

		}
		if (count < 0) {
		    
		    count = 0;
		    
		}
		
		return count;
	    }
	
	
	/// <summary>
	/// Only a Period setting matching JSONPATH selects bracketed indices. The default PERIOD, or
	/// any other value, joins the parts plainly with the separator.
	/// </summary>
	private string BuildPath(object[] path) {

		object syntax		= options.Period;
		if ((string)syntax != null && ByteConverter.EqualsOrdinalIgnoreCase(syntax as string, "JSONPATH")) {
			
			return BuildJsonPath(path, options.Separator);
		}
		else {
			
			return JoinPath(path, options.Separator);
		}
	    }
	
	
	/// <summary>
	/// Integer parts, such as the values OperationNode gives its generated children, are bracketed.
	/// Example: parts a, 1, b with separator . leave a.[1].b in the builder before the final
	/// conversion.
	/// </summary>
	private static string BuildJsonPath(object[] path, string separator) {

		TextBuilder builder		= new TextBuilder();
		foreach (object part in path) {
		    
			if (builder.Length > 0) {
				builder.Append(separator);
			}
			if (part is int) {
				builder.Append("[").Append(part).Append("]");
			}
			else {
				builder.Append(part);
			}
		}
		return (string)(object)(ValueHelper2.ConvertToString<object>(builder, '\u02FA', 729));
	    }
	
	
	/// <summary>
	/// Parts are joined the same way but without brackets: a, 1, b becomes a.1.b in the builder.
	/// </summary>
	private static string JoinPath(object[] path, string separator) {

		TextBuilder builder		= new TextBuilder();
		foreach (object part in path) {
		    
			if (builder.Length > 0) {
				builder.Append(separator);
			}
			builder.Append(part);
		}
		return (string)(object)(ValueHelper2.ConvertToString<object>(builder, '\u01C1', 482));
	    }
	
	
	/// <summary>
	/// A fresh array is allocated on each call, so sibling branches of CollectColumns don't share
	/// one path array. The value always occupies the last slot.
	/// </summary>
	private static object[] AppendToPath(object[] path, object value) {
	    object extended = new object[path.Length + 1];
	    
	    Clock.c(path, 0, extended as object[], 0, path.Length);
	    (extended as object[])[(extended as object[]).Length - 1] = value;
	    
	    return (extended as object[]);
	}

		private static void AddAll(TypedList<ColumnInfo> target, ColumnInfo[] source) {
			foreach(ColumnInfo temp in source) {
				target.Add(temp);
			}
		}

		/// <summary>
		/// Builds a table of name-to-count entries written as name=count. An entry that doesn't
		/// yield exactly two parts around '=', or whose key or count fails to convert, raises
		/// MIRORELException with the invalid-value message; an empty entry list does the same.
		/// </summary>
		public static TypedHashtable<string, int> ParseFlattenArrays(string value) {

        object flattenArrays = new TypedHashtable<string, int>();

        if (StringUtil.aR(value))
            return (TypedHashtable<string, int>)flattenArrays;
        
        try {
            if ((StringUtil.rW(value, -1)) == -1)
                return null;
        }
        catch (Exception) {
        }
        
        try {
            if (!StringUtil.rg(value, false))
                return null;
        }
        catch (Exception) {
        }

        object pairs = StringUtil.FA(value, ",");
        if ((pairs as string[]).Length == 0) {
            throw new MIRORELException("", "The value of Flatten Array connection property is invalid");
        }
        
        foreach (object pair in (pairs as string[])) {
		  
            object parts = ByteConverter.SplitOnSeparator((string)pair, "=");
            
            if ((parts as string[]).Length != 2) {
                throw new MIRORELException("", "The value of Flatten Array connection property is invalid");
            }
            
            try {
            
            	IConvertible key = infoModal_rst.GetPathPart<string>(IfHelpPage.NormalizeValue<string>((parts as string[])[0], 888, '\u031A'), 43, 28);
            	object count = IfHelpPage.NormalizeValue<string>((parts as string[])[1], 230, '\u0084');
                (flattenArrays as TypedHashtable<string, int>).Put((string)key, StringUtil.rW((string)count, 0));
		
            }
            catch (Exception) {
             
			    throw new MIRORELException("", "The value of Flatten Array connection property is invalid");
            }
            
        }
        
        return (flattenArrays as TypedHashtable<string, int>);
    }
    /// <summary>
    /// The defaults leave both kinds of flattening off and join path parts with a period.
    /// </summary>
    private sealed class BuildOptions {
        public string Period;
        public string Separator;
        public bool FlattenObjects;
        public TypedHashtable<string, int> FlattenArrays;
        public BuildOptions() {
            Period	    = "PERIOD";
            this.Separator = ".";
            this.FlattenObjects = false;
            this.FlattenArrays    = null;
        }
	}

	protected internal abstract int CountColumns(EvdeFen.Sql.SqlTable table);

	private BuildOptions options;
	protected internal abstract Node BuildNode(EvdeFen.Sql.SqlTable table, int index);
			public ColumnBuilder() {
			options = new BuildOptions();
			}
		}
	}
