/*
 * Keeps the settings of a DbParameter in plain fields reached through internal get and set pairs,
 * and works out the DbType from the value when none was chosen. SetDbType marks the type as
 * chosen, and after that SetValue stores values without touching dbType. Until then, every
 * SetValue infers the type, mapping streams and byte arrays to Binary. ResetDbType clears the
 * value and returns the type, direction and source version to their defaults.
 */
using System;
using System.Data;
using System.Data.Common;
using System.IO;

namespace kwo170n
{
	public abstract class ProviderParameter : System.Data.Common.DbParameter
	{
		public ProviderParameter()
		{
			this.dbTypeSet=false;
		}

		internal System.Data.DbType GetDbType()
		{
			return dbType;
		}

		internal void SetDbType(System.Data.DbType type)
		{
			this.SetDbType(type,true);
		}

		/// <summary>
		/// Passing false sets a type but still lets the next SetValue infer a new one.
		/// </summary>
		internal void SetDbType(System.Data.DbType type, bool isSet)
		{
			dbType = type;
			this.dbTypeSet=isSet;
		}

		internal System.Data.ParameterDirection GetDirection()
		{
			return direction;
		}

		internal void SetDirection(System.Data.ParameterDirection value)
		{
			direction=value;
		}

		internal bool GetIsNullable()
		{
			return isNullable;
		}

		internal void SetIsNullable(bool value)
		{
			isNullable=value;
		}

		internal string GetParameterName()
		{
			System.IComparable<string> name=parameterName;
			return name as string;
		}

		internal void SetParameterName(string value)
		{
			parameterName=value;
		}

		internal int GetSize()
		{
			return size;
		}

		internal void SetSize(int value)
		{
			size=value;
		}

		internal string GetSourceColumn()
		{
			System.IConvertible column=this.sourceColumn;
			return column as string;
		}

		internal void SetSourceColumn(string value)
		{
			sourceColumn=value;
		}

		internal bool GetSourceColumnNullMapping()
		{
			return sourceColumnNullMapping;
		}

		internal void SetSourceColumnNullMapping(bool value)
		{
			sourceColumnNullMapping=value;
		}

		internal System.Data.DataRowVersion GetSourceVersion()
		{
			return sourceVersion;
		}

		internal void SetSourceVersion(System.Data.DataRowVersion value)
		{
			sourceVersion=value;
		}

		internal object GetValue()
		{
			return parameterValue;
		}

		public override void ResetDbType()
		{
			parameterValue=null;
			dbType=System.Data.DbType.Object;
			kwo170n.FaB.K<string,System.Data.Common.DbParameter>(this, null, 690, 763);
			kwo170n.nuO.D<string,System.Data.Common.DbParameter>(this, null, 402, 436);
			kwo170n.EBL.H<System.Data.Common.DbParameter>(this, true, '1', 125);
			SourceVersion=System.Data.DataRowVersion.Current;
			Direction=System.Data.ParameterDirection.Input;
		}

		internal static bool IsPrefixed(string name)
		{
			if(kwo170n.MemoryStreamWrapper.R<string>(name, 335, 275))
			{
				throw new System.ArgumentNullException("name");
			}
			return kwo170n.Fwa.K<string,string>(name, "@", '\u019e', 477);
		}

		internal string GetNameWithoutPrefix()
		{
			System.IEquatable<string> name;
			if(kwo170n.MemoryStreamWrapper.R<string>(kwo170n.nMn.J<System.Data.Common.DbParameter>(this, 306, 298), 817, 877))
			{
				name=kwo170n.nMn.J<System.Data.Common.DbParameter>(this, 103, 127);
			}
			else
			{
				if(kwo170n.Fwa.K<string,string>(kwo170n.nMn.J<System.Data.Common.DbParameter>(this, 283, 259), "@", '\u000B', 72))
				{
					// Substring(1) drops exactly one character, so "@id" gives "id" when the "@"
					// test passes.
					name=ParameterName.Substring(1);
				}
				else
				{
					name=ParameterName;
				}
			}
			return name as string;
		}

		/// <summary>
		/// A byte array longer than a set Size is cut to it: with Size 4 and 6 bytes, 4 remain.
		/// With Size 0, the array is kept whole.
		/// </summary>
		internal void SetValue(object value)
		{
			if(((value) != null &&
				value is byte[]))
			{
				// Array.Resize builds a shorter copy, so the caller's own array is left unchanged.
				byte[] bytes=(byte[])value;
				if(size>0 && bytes.Length>size)
				{
					System.Array.Resize<byte>(ref bytes,size);
					value=bytes;
				}
			}
			parameterValue=value;
			// Inference runs only while no type has been chosen. For example, after
			// SetDbType(String), a byte array is stored as it is, without being wrapped.
			if(!this.dbTypeSet)
			{
				if(null==value)
				{
					dbType=System.Data.DbType.Object;
				}
				else
				{
					if((value as System.IO.Stream)!=null)
					{
						dbType=System.Data.DbType.Binary;
					}
					else
					{
						if(value is byte[])
						{
							dbType=System.Data.DbType.Binary;
							// Byte arrays are stored wrapped in an Eg, so GetValue then returns
							// the Eg rather than the array. Streams are stored unwrapped.
							parameterValue=new kwo170n.Eg((byte[]) value);
						}
						else
						{
							dbType=kwo170n.nLj.v(kwo170n.njY.T<object>(value, 50, 30));
						}
					}
				}
			}
		}

		internal bool isNullable;
		internal string parameterName;
		internal int size;
		internal string sourceColumn;
		internal System.Data.DbType dbType;
		internal System.Data.ParameterDirection direction;
		internal System.Data.DataRowVersion sourceVersion;
		internal object parameterValue;
		internal bool sourceColumnNullMapping;
		/// <summary>
		/// Becomes true through SetDbType(type) or SetDbType(type, true), and the constructor
		/// starts it as false.
		/// </summary>
		internal bool dbTypeSet;
	}
}
