/*
 * Builds an OData EDMX metadata document as text, in one layout for service version 4 and another
 * for version 3 and below. Each WriteEntry call writes an EntityType, or an action's ComplexType
 * and Action elements, straight to OutputWriter, while entity-container members are collected in
 * containerBody. EndResponse must come last: it wraps containerBody in the EntityContainer element
 * and closes Schema, DataServices and Edmx, so the container always follows the types. Both entry
 * points first write the header when headerState.h is still false, and ContainerName serves as
 * both the Schema namespace and the prefix of qualified type names.
 */
using System;
using System.Text;
using MelmeTro;

namespace Ciphers
{
	internal sealed partial class EdmxWriter : ResponseWriterBase
	{
		public override void EndResponse(FeedContext context)
		{
			if (!this.headerState.h)
			{
				this.WriteHeader(context);
			}
			this.OutputWriter.AppendString(ResponseWriterBase.TripleIndent + "<EntityContainer Name=\"" + this.ContainerName + "\"");
			// m:IsDefaultEntityContainer is added only below version 4, where the header has
			// already bound the m prefix.
			if (this.ServiceVersion < ResponseWriterBase.VersionFour)
			{
				this.OutputWriter.AppendString(" m:IsDefaultEntityContainer=\"true\"");
			}
			this.OutputWriter.AppendString(">\r\n");
			// containerBody holds the EntitySet, Singleton and import elements gathered by
			// WriteEntitySet and WriteAction, and is empty when no entry added any.
			this.OutputWriter.AppendString(this.containerBody);
			this.OutputWriter.AppendString(ResponseWriterBase.TripleIndent + "</EntityContainer>\r\n");
			this.OutputWriter.AppendString(ResponseWriterBase.DoubleIndent + "</Schema>\r\n");
			this.OutputWriter.AppendString(ResponseWriterBase.Indent + "</edmx:DataServices>\r\n</edmx:Edmx>\r\n");
			base.FlushResponse(context);
		}

		public override void WriteEntry(FeedContext context, AnnotationSource item)
		{
			if (!this.headerState.h)
			{
				this.WriteHeader(context);
			}
			// The odata:type value picks the branch: action goes to WriteAction, and singleton
			// becomes a Singleton only when ServiceVersion is above VersionThree. Anything else,
			// including a missing type or a singleton under older versions, is written as an
			// EntitySet.
			object type = item.H("odata:type");
			if ((string)type != null && ObjectStack.AreStringsEqual((string)type, "action", 815, 849))
			{
				this.WriteAction(context, item);
			}
			else
			{
				if (type is string && ObjectStack.AreStringsEqual((string)type, "singleton", 348, 290) && this.ServiceVersion > ResponseWriterBase.VersionThree)
				{
					this.WriteEntitySet(context, item, true);
				}
				else
				{
					this.WriteEntitySet(context, item, false);
				}
			}
		}

		protected internal override void WriteErrorBody(FeedContext context, MIRORELException error)
		{
			// The error argument is not written; the response of the host cast from
			// ConfigurationStore.E() is cleared instead.
			IServiceHost host = ConfigurationStore.E() as IServiceHost;
			host.GetResponse().Clear();
		}

		private void WriteHeader(FeedContext context)
		{
			// The flag is set before the try block, so if writing fails and HandleError runs,
			// later WriteEntry and EndResponse calls do not attempt the header again.
			this.headerState.h = true;
			try
			{
				if (this.currentItem == null)
				{
					this.currentItem = context.PeekItem();
				}
				if (context.GetItemByName("") != null)
				{
					context.GetItemByName("").kT("Content-Type", "application/xml;charset=utf-8");
				}
				// A null or empty ContainerName falls back to MelmeTroDB, which then appears as
				// the Schema namespace and in qualified names such as MelmeTroDB.Orders.
				if (this.ContainerName == null || this.ContainerName.Length <= 0)
				{
					this.ContainerName = "MelmeTroDB";
				}
				// Version 4 uses the OASIS edmx and edm namespaces. Lower versions use the
				// Microsoft 2007/2009 namespaces, with version 3 declaring DataServiceVersion 3.0
				// and any lower version declaring 2.0.
				if (this.ServiceVersion >= ResponseWriterBase.VersionFour)
				{
					this.OutputWriter.AppendString("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<edmx:Edmx Version=\"4.0\" xmlns:edmx=\"http://docs.oasis-open.org/odata/ns/edmx\">\r\n  <edmx:DataServices>\r\n    <Schema Namespace=\"" + this.ContainerName + "\" xmlns=\"http://docs.oasis-open.org/odata/ns/edm\">\r\n");
				}
				else
				{
					if (this.ServiceVersion == ResponseWriterBase.VersionThree)
					{
						this.OutputWriter.AppendString("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<edmx:Edmx Version=\"1.0\" xmlns:edmx=\"http://schemas.microsoft.com/ado/2007/06/edmx\">\r\n  <edmx:DataServices m:DataServiceVersion=\"3.0\" m:MaxDataServiceVersion=\"3.0\" xmlns:m=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\">\r\n    <Schema Namespace=\"" + this.ContainerName + "\" xmlns=\"http://schemas.microsoft.com/ado/2009/11/edm\">\r\n");
					}
					else
					{
						this.OutputWriter.AppendString("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n<edmx:Edmx Version=\"1.0\" xmlns:edmx=\"http://schemas.microsoft.com/ado/2007/06/edmx\">\r\n    <edmx:DataServices xmlns:m=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\" m:DataServiceVersion=\"2.0\">\r\n        <Schema Namespace=\"" + this.ContainerName + "\" xmlns:d=\"http://schemas.microsoft.com/ado/2007/08/dataservices\" xmlns:m=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\" xmlns=\"http://schemas.microsoft.com/ado/2007/05/edm\">\r\n");
					}
				}
			}
			catch (MIRORELException ex)
			{
				base.HandleError(context, ex);
			}
		}

		/// <summary>
		/// Returns one Property element for a column. The resolved type is tested against the known
		/// type words in a fixed order and the first match wins, with anything unmatched becoming
		/// Edm.String. Key columns always get Nullable="false", whatever isNullable holds.
		/// </summary>
		private string FormatProperty(string name, string dataType, string size, string isKey, string isNullable)
		{
			// A null or empty size becomes Max, which is used only by the Binary and String cases.
			string maxLength = StringUtil.IsNullOrEmpty(size) ? "Max" : size;
			string nullable = (string)CsvWriter.TransformValue(isNullable, 518, 540);
			if (ObjectStack.AreStringsEqual((string)CsvWriter.TransformValue(isKey, 3, 25), "true", 247, 137))
			{
				nullable = "false";
			}
			string property = "\t<Property Name=\"" + name + "\" Type=\"";
			// Every later comparison uses this value, which is the transformed dataType passed
			// through TrimText with ':' as an argument.
			string type = (string)ValidateTag.TrimText((string)CsvWriter.TransformValue(dataType, 375, 365), 89, ':');
			// Under version 4 a date match gives Edm.Date. Otherwise date and datetime give
			// Edm.DateTime, or Edm.DateTimeOffset under version 4, and time gives Edm.Time, or
			// Edm.TimeOfDay under version 4.
			if (this.ServiceVersion >= ResponseWriterBase.VersionFour && ObjectStack.AreStringsEqual(type, "date", 555, 597))
			{
				property = property + "Edm.Date\" Nullable=\"" + nullable + "\"";
			}
			else
			{
				if (ZipEntryMetadata.EvaluateStringCondition(type, "date", 358, 279) || ZipEntryMetadata.EvaluateStringCondition(type, "datetime", 697, 712))
				{
					property += "Edm.DateTime";
					if (this.ServiceVersion >= ResponseWriterBase.VersionFour)
					{
						property += "Offset";
					}
					property = property + "\" Nullable=\"" + nullable + "\"";
				}
				else
				{
					if (ObjectStack.AreStringsEqual(type, "time", 836, 826))
					{
						property += "Edm.Time";
						if (this.ServiceVersion >= ResponseWriterBase.VersionFour)
						{
							property += "OfDay";
						}
						property = property + "\" Nullable=\"" + nullable + "\"";
					}
					else
					{
						// A type matching int64 or long takes Edm.Int64 here, before the int and
						// integer tests are reached.
						if (ZipEntryMetadata.EvaluateStringCondition(type, "int64", 111, 30) || ZipEntryMetadata.EvaluateStringCondition(type, "long", 897, 1008))
						{
							property = property + "Edm.Int64\" Nullable=\"" + nullable + "\"";
						}
						else
						{
							if (ZipEntryMetadata.EvaluateStringCondition(type, "int", 869, 788) || ZipEntryMetadata.EvaluateStringCondition(type, "integer", 310, 327))
							{
								property = property + "Edm.Int32\" Nullable=\"" + nullable + "\"";
							}
							else
							{
								if (ZipEntryMetadata.EvaluateStringCondition(type, "double", 115, 2))
								{
									property = property + "Edm.Double\" Nullable=\"" + nullable + "\"";
								}
								else
								{
									if (ZipEntryMetadata.EvaluateStringCondition(type, "bool", 219, 170) || ZipEntryMetadata.EvaluateStringCondition(type, "boolean", 471, 422))
									{
										property = property + "Edm.Boolean\" Nullable=\"" + nullable + "\"";
									}
									else
									{
										if (ZipEntryMetadata.EvaluateStringCondition(type, "decimal", 354, 275))
										{
											property = property + "Edm.Decimal\" Nullable=\"" + nullable + "\"";
										}
										else
										{
											if (TransformHost.h(type, "binary", 820, 851))
											{
												// Binary and String carry MaxLength, and below
												// version 4 they also get FixedLength="false".
												// Example: a binary column under version 3 with an
												// empty size ends with MaxLength="Max"
												// FixedLength="false" />.
												property = property + "Edm.Binary\" Nullable=\"" + nullable + "\" MaxLength=\"" + maxLength + "\" ";
												if (this.ServiceVersion < ResponseWriterBase.VersionFour)
												{
													property += "FixedLength=\"false\" ";
												}
											}
											else
											{
												// EndsWith is used here, so any type name that ends
												// in guid maps to Edm.Guid.
												if (type.EndsWith("guid"))
												{
													property = property + "Edm.Guid\" Nullable=\"" + nullable + "\"";
												}
												else
												{
													property = property + "Edm.String\" Nullable=\"" + nullable + "\" MaxLength=\"" + maxLength + "\" ";
													if (this.ServiceVersion < ResponseWriterBase.VersionFour)
													{
														property += "FixedLength=\"false\" ";
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			property += "/>\r\n";
			return property;
		}

		/// <summary>
		/// Writes one EntityType for the item's table and records its EntitySet, or its Singleton
		/// when singleton is true, in containerBody. Nothing is written when the odata:cname list
		/// is absent. Example: table Orders in container MelmeTroDB adds &lt;EntitySet
		/// Name="Orders" EntityType="MelmeTroDB.Orders" /&gt; to containerBody.
		/// </summary>
		private void WriteEntitySet(FeedContext context, AnnotationSource item, bool singleton)
		{
			ObjectList columns = item.fW("odata:cname", false);
			string table = (string)item.H("odata:table");
			string entityType = "";
			string keys = "";
			string properties = "";
			if (columns != null)
			{
				this.containerBody = this.containerBody + ResponseWriterBase.QuadrupleIndent + "<" + (singleton ? "Singleton" : "EntitySet") + " Name=\"" + table + "\" " + (singleton ? "Type" : "EntityType") + "=\"" + this.ContainerName + "." + table + "\" />\r\n";
				// The key, nullability, data type and size lists are read at the same index i as
				// the column name, so each list is expected to line up with odata:cname.
				for (int i = 0; i < columns.GetCount(); i++)
				{
					string columnName = StringUtil.StripScheme((string)columns.Get(i));
					string isKey = (string)item.fW("odata:iskey", false).ItemAt(i);
					string isNullable = (string)item.fW("odata:isnullable", false).ItemAt(i);
					string dataType = (string)item.fW("odata:cdatatype", false).ItemAt(i);
					string size = (string)item.fW("odata:csize", false).ItemAt(i);
					// A key column adds a PropertyRef to the Key block and still gets its own
					// Property element.
					if (ObjectStack.AreStringsEqual((string)CsvWriter.TransformValue(isKey, 306, 296), "true", 50, 76))
					{
						keys = keys + ResponseWriterBase.QuintupleIndent + "<PropertyRef Name=\"" + columnName + "\" />\r\n";
					}
					properties += this.FormatProperty(columnName, dataType, size, isKey, isNullable);
				}
				// The Key element is emitted even when no column is a key, and it is then empty.
				entityType = ResponseWriterBase.TripleIndent + "<EntityType Name=\"" + table + "\">\r\n";
				entityType = entityType + ResponseWriterBase.QuadrupleIndent + "<Key>\r\n";
				entityType += keys;
				entityType = entityType + ResponseWriterBase.QuadrupleIndent + "</Key>\r\n";
				entityType += properties;
				entityType = entityType + ResponseWriterBase.TripleIndent + "</EntityType>\r\n";
				this.OutputWriter.AppendString(entityType);
				// Each entity set is flushed right after its EntityType, while its container entry
				// waits for EndResponse.
				base.FlushResponse(context);
			}
		}

		/// <summary>
		/// Writes an action's metadata from its odata:pname list, and does nothing when that list
		/// is absent. Parameters whose mode is input (any casing) become Edm.String Parameter
		/// elements, and output parameters become properties of a ComplexType named after the
		/// action plus Output. Parameters with any other mode are dropped.
		/// </summary>
		private void WriteAction(FeedContext context, AnnotationSource item)
		{
			ObjectList parameters = item.fW("odata:pname", false);
			string action = (string)item.H("odata:action");
			if (parameters != null)
			{
				ObjectList outputs = new ObjectList();
				StringBuilder parameterXml = new StringBuilder();
				for (int i = 0; i < parameters.GetCount(); i++)
				{
					string parameterName = (string)parameters.Get(i);
					string required = (string)item.fW("odata:prequired", false).ItemAt(i);
					string mode = (string)item.fW("odata:pmode", false).ItemAt(i);
					if (ByteConverter.EqualsIgnoreCase(mode, "input"))
					{
						parameterXml.Append(ResponseWriterBase.QuintupleIndent + "<Parameter Name=\"" + parameterName + "\" Type=\"Edm.String\" ");
						if (this.ServiceVersion < 4)
						{
							parameterXml.Append("Mode=\"In\" ");
						}
						// Nullable="false" is added only when odata:prequired is the string true,
						// in any casing.
						if (required is string && ByteConverter.EqualsIgnoreCase(required, "true"))
						{
							parameterXml.Append("Nullable=\"false\" ");
						}
						parameterXml.Append("/>\r\n");
					}
					else
					{
						if (ByteConverter.EqualsIgnoreCase(mode, "output"))
						{
							outputs.Add(parameterName);
						}
					}
				}
				if (outputs.GetCount() > 0)
				{
					// Example: action Refresh with outputs in container MelmeTroDB gets
					// ComplexType RefreshOutput, which is referenced as
					// Collection(MelmeTroDB.RefreshOutput).
					StringBuilder complexType = new StringBuilder(ResponseWriterBase.QuadrupleIndent + "<ComplexType Name=\"" + action + "Output\">\r\n");
					for (int j = 0; j < outputs.GetCount(); j++)
					{
						complexType.Append(ResponseWriterBase.QuintupleIndent + "<Property Name=\"" + (string)outputs.Get(j) + "\" Type=\"Edm.String\"/>\r\n");
					}
					complexType.Append(ResponseWriterBase.QuadrupleIndent + "</ComplexType>\r\n");
					this.OutputWriter.AppendString(complexType.ToString());
				}
				// Below version 4 the import element in containerBody holds the parameters and
				// return type itself. From version 4 on, containerBody gets only a reference
				// through the Action attribute, and the Action element with the parameters and
				// ReturnType is written to the output.
				if (this.ServiceVersion < 4)
				{
					this.containerBody = this.containerBody + ResponseWriterBase.QuadrupleIndent + "<" + this.GetImportKind() + " Name=\"" + action + "\" ";
					if (outputs.GetCount() > 0)
					{
						this.containerBody = this.containerBody + "ReturnType=\"Collection(" + this.ContainerName + "." + action + "Output)\"";
					}
					this.containerBody += ">\r\n";
					this.containerBody = this.containerBody + ResponseWriterBase.QuintupleIndent + parameterXml.ToString();
					this.containerBody = this.containerBody + ResponseWriterBase.QuadrupleIndent + "</" + this.GetImportKind() + ">\r\n";
				}
				else
				{
					this.containerBody = this.containerBody + ResponseWriterBase.QuadrupleIndent + "<" + this.GetImportKind() + " Name=\"" + action + "\" Action=\"" + this.ContainerName + "." + action + "\" />\r\n";
					StringBuilder actionXml = new StringBuilder();
					actionXml.Append(ResponseWriterBase.QuadrupleIndent + "<Action Name=\"" + action + "\" IsBound=\"false\">\r\n");
					actionXml.Append(parameterXml.ToString());
					if (outputs.GetCount() > 0)
					{
						actionXml.Append(ResponseWriterBase.QuintupleIndent + "<ReturnType Type=\"Collection(" + this.ContainerName + "." + action + "Output)\" />\r\n");
					}
					actionXml.Append(ResponseWriterBase.QuadrupleIndent + "</Action>\r\n");
					this.OutputWriter.AppendString(actionXml.ToString());
				}
			}
		}

		public StreamWrapper Formatter = null;

		private AnnotationSource currentItem = null;

		/// <summary>
		/// These container members are gathered across WriteEntry calls and emitted by EndResponse
		/// inside EntityContainer.
		/// </summary>
		private string containerBody = "";

		internal MIRORELException LastError;

		/// <summary>
		/// Its h flag records that WriteHeader has run, so the header is written once per writer.
		/// </summary>
		private ListAccess.fs.HeaderState headerState = new ListAccess.fs.HeaderState();
	}
}
