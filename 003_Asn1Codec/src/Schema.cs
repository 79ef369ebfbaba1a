/*
 * Builds in-memory descriptions of CSDL schema elements by reading attributes and child nodes
 * through a MarkupParser positioned on an XML element. EdmxElement holds the parent schema name,
 * the element's Name attribute and optional Summary and LongDescription text. Association reads
 * its two End children as AssociationEnd objects, and each AssociationEnd turns its Multiplicity
 * and OnDelete text into the shared integer constants. Each constructor saves the parser's current
 * XPath before selecting children and passes it to ValidateXPath at the end.
 */
using System;
using System.Windows.Forms;

namespace Asn1Codec
{
		internal abstract class EdmxElement : ConnectionBase
		{
				public const int DefaultSchemaVersion = 903;

				/// <summary>
				/// Multiplicity codes stored by AssociationEnd.
				/// </summary>
				public const int ZeroOrOne = 0;
				public const int One = 1;
				public const int Many = 2;

				/// <summary>
				/// OnDelete action codes; AssociationEnd only assigns ActionNone or ActionCascade,
				/// so ActionRestrict and ActionSetNull are never produced by this parsing.
				/// </summary>
				public const int ActionNone = 0;
				public const int ActionCascade = 1;
				public const int ActionRestrict = 2;
				public const int ActionSetNull = 3;

				string name;
				string elementName;
				string description;
				string longDescription;
				/// <summary>
				/// Set from valueFlags by the parsing constructor; stays 1 after the parameterless
				/// constructor.
				/// </summary>
				protected internal int mode = 1;

				internal AssociationEnd end;
				internal int deleteAction;
				internal string referenceName;
				internal string referenceType;
				internal string sourceName;
				internal int rawAttribute;
				internal string endName;
				internal string endRole;
				internal string fromRole;
				internal int toRole;
				internal string elementText;
				internal string typeName;
				internal EntryList ownerList;

				/// <summary>
				/// Strips the schema name plus one separator character when t starts with it, e.g.
				/// name "Model" and t "Model.Customer" give "Customer"; null, empty or unprefixed
				/// values come back unchanged.
				/// </summary>
				protected internal string ResolveName(string t)
				{
						if (!String.IsNullOrEmpty(t) && t.StartsWith(name))
								t = t.Substring(name.Length+1);

						return t;
				}

				public EdmxElement()
				{
						name = String.Empty;
						elementName = String.Empty;
						description = String.Empty;
						longDescription = String.Empty;
					  mode = 1;
				}

				public EdmxElement(string parentSchema, MarkupParser node, int valueFlags)
				{
						name = String.Empty;
						elementName = String.Empty;
						description = String.Empty;
						longDescription = String.Empty;
					  mode = 1;

						this.name = parentSchema;
						this.elementName = node.GetAttributeValueByName("Name");

						if (valueFlags < 2)
						{
								// The path is saved because TrySelectNode moves to the
								// documentation children; it goes back to ValidateXPath once both
								// lookups are done.
								string path = node.GetCurrentXPath();

								if (node.TrySelectNode(path + "/Documentation/Summary"))
								{
										description = node.GetNodeAttributes();
								}

								if (node.TrySelectNode(path + "/Documentation/LongDescription"))
								{
										longDescription = node.GetNodeAttributes();
								}

								node.ValidateXPath(path);
						}

						this.mode = valueFlags;
				}

				public string GetName()
				{
						String retVal = name;
						return retVal;
				}

				public string GetContent()
				{
						String retVal = elementName;
						return retVal;
				}

				public void SetContent(string newName)
				{
						elementName = newName;
				}

				public string GetDnTag()
				{
						String retVal = description;
						return retVal;
				}

				public void SetSummary(string newDescription)
				{
						description = newDescription;
				}

				public string GetLongDescription()
				{
						String retVal = longDescription;
						return retVal;
				}

				public void SetLongDescription(string newDescription)
				{
						longDescription = newDescription;
				}

		}

		//used when parsing the CSDL
		internal sealed class Association : EdmxElement
		{
				private AssociationEnd secondEnd;

				/// <summary>
				/// valueFlags is fixed at 1, so an association's own documentation is always read.
				/// </summary>
				public Association(string parentSchema, MarkupParser node)
						: base(parentSchema, node, 1)
				{
						string oldPath = node.GetCurrentXPath();

						// Exactly the first and second End children are read, in document order,
						// each given the parent schema name.
						node.ValidateXPath(oldPath + "/End[1]");
						end = new AssociationEnd(GetName(), node);

						node.ValidateXPath(oldPath + "/End[2]");
						secondEnd = new AssociationEnd(GetName(), node);

						node.ValidateXPath(oldPath);
				}

				/// <summary>
				/// Roles are compared without case and the first end is checked first, so a name
				/// matching both ends returns the first; null means no role matched.
				/// </summary>
				public AssociationEnd FindEnd(string nameToFind)
				{
						if (ODataClient.IsSameIgnoreCase(nameToFind, end.GetRole()))
						{
								return end;
						}
						else if (ODataClient.IsSameIgnoreCase(nameToFind, secondEnd.GetRole()))
						{
								return secondEnd;
						}
						else
						{
								return null;
						}
				}
		}

		// CSDL Parsing class.
		internal sealed class AssociationEnd : EdmxElement
		{
				private String type;
				private int Multiplicity;
				private String Role;

				public AssociationEnd(string parentSchema, MarkupParser node)
						: base(parentSchema, node, 1)
				{
						Role = String.Empty;
						type = String.Empty;
						Multiplicity = 0;
						deleteAction = 0;

						string savePath = node.GetCurrentXPath();

						Role = node.GetAttributeValueByName("Role");

						type = node.GetAttributeValueByName("Type");
						String mul = node.GetAttributeValueByName("Multiplicity");

						// Only "1" and "*" (ignoring case) are recognised; "0..1" or any other
						// text becomes ZeroOrOne.
						if (ODataClient.IsSameIgnoreCase(mul, "1"))
						{
								Multiplicity = One;
						}
						else if (ODataClient.IsSameIgnoreCase(mul, "*"))
						{
								Multiplicity = Many;
						}
						else
						{
								Multiplicity = ZeroOrOne;
						}

						// Without an OnDelete child deleteAction stays ActionNone, and any Action
						// other than Cascade also gives ActionNone.
						if (node.TrySelectNode(node.GetCurrentXPath() + "/OnDelete"))
						{
								String ondel = node.GetAttributeValueByName("Action");
								if (ODataClient.IsSameIgnoreCase(ondel, "Cascade"))
								{
										deleteAction = ActionCascade;
								}
								else
								{
										deleteAction = ActionNone;
								}
						}

						node.ValidateXPath(savePath);
				}

				public String GetRole()
				{
						String retVal = Role;
						return retVal;
				}

				public String GetTypeName()
				{
						String retVal = ResolveName(type);
						return retVal;
				}

				public int GetMultiplicity()
				{
						int retVal = Multiplicity;
						return retVal;
				}

				public int GetDeleteAction()
				{
						int retVal = deleteAction;
						return retVal;
				}
		}

}
