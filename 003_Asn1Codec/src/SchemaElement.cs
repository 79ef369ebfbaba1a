/*
 * Builds entity type descriptions from CSDL: EntityType collects each Property child as a
 * SchemaProperty, and NavigatedEntityType also reads the key property names and each
 * NavigationProperty as a ReferentialAssociation. Both walk numbered children from the current
 * XPath and pass the saved path to ValidateXPath when finished.
 */
using System;

namespace Asn1Codec
{
		//used when parsing the CSDL
		internal class EntityType : EdmxElement
		{
				EntryList properties;

				public EntityType(string parentSchema, MarkupParser node, int valueFlags) 
						: base(parentSchema, node, valueFlags)
				{
						properties = new EntryList();
						int index;

						string tmpPath = node.GetCurrentXPath();

						// XPath indexes start at 1; the loop stops at the first index
						// TrySelectNode cannot select, so a gap in numbering ends the scan.
						for (index = 1; node.TrySelectNode(tmpPath + "/Property[" + index + "]"); index++)
						{
								properties.Add(new SchemaProperty(GetName(), node, valueFlags));
						}

						node.ValidateXPath(tmpPath);
				}

				/// <summary>
				/// Hides the base method and returns the property list rather than documentation
				/// text.
				/// </summary>
				public new EntryList GetLongDescription()
				{
						EntryList retVal = properties;
						return retVal;
				}
		}

		//used when parsing the CSDL
		internal sealed class NavigatedEntityType : EntityType
		{
				string[] key = null;
				EntryList navProps = new EntryList();

				public NavigatedEntityType(string parentSchema, MarkupParser node, int valueFlags) 
						: base(parentSchema, node, valueFlags)
				{
						int index;

						string tmpPath = node.GetCurrentXPath();

						int i;
						EntryList keyList = new EntryList();
						for (index = 1; node.TrySelectNode(tmpPath + "/Key/PropertyRef[" + index + "]"); index++)
						{
								keyList.Add(node.GetAttributeValueByName("Name"));
						}

						// key stays null when no PropertyRef is found, so callers of GetKeyNames
						// must allow null.
						if (keyList.ItemCount() > 0)
						{
								key = new String[((EntryList) keyList).ItemCount()];

								for (i = 0; i < ((EntryList) keyList).ItemCount(); i++)
								{
										key[i] = (String) ((EntryList) keyList).GetItemAt(i);
								}
						}


						for (index = 1;
								 node.TrySelectNode(tmpPath + "/NavigationProperty[" + index + "]"); index++)
						{
								navProps.Add(new ReferentialAssociation(GetName(), node, valueFlags));
						}

						node.ValidateXPath(tmpPath);
				}

				public String[] GetKeyNames()
				{
						String[] retVal = key;
						return retVal;
				}

				public EntryList GetNavigationProperties()
				{
						EntryList retVal = navProps;
						return retVal;
				}


		}
}
