using System;

namespace Asn1Codec
{
		//used when parsing the CSDL
		internal class EntityType : EdmxElement
		{
				NamespaceList properties;

				/// <summary>
				/// Collects Property children in document order, numbering from 1 and stopping at
				/// the first index not found, so a gap ends the list.
				/// </summary>
				public EntityType(string parentSchema, MarkupParser node, int valueFlags) 
						: base(parentSchema, node, valueFlags)
				{
						properties = new NamespaceList();
						int index;

						string tmpPath = node.GetCurrentXPath();

						for (index = 1; node.TrySelectNode(tmpPath + "/Property[" + index + "]"); index++)
						{
								properties.Add(new SchemaProperty(GetName(), node, valueFlags));
						}

						// Moves the parser back to the entity node so that subclasses can run
						// their own relative queries from it.
						node.ValidateXPath(tmpPath);
				}

				/// <summary>
				/// Hides the base member of the same name and returns the property list, not the
				/// long description text.
				/// </summary>
				public new NamespaceList GetLongDescription()
				{
						NamespaceList retVal = properties;
						return retVal;
				}
		}

		//used when parsing the CSDL
		internal sealed class NavigatedEntityType : EntityType
		{
				string[] key = null;
				NamespaceList navProps = new NamespaceList();

				public NavigatedEntityType(string parentSchema, MarkupParser node, int valueFlags) 
						: base(parentSchema, node, valueFlags)
				{
						int index;

						string tmpPath = node.GetCurrentXPath();

						int i;
						NamespaceList keyList = new NamespaceList();
						for (index = 1; node.TrySelectNode(tmpPath + "/Key/PropertyRef[" + index + "]"); index++)
						{
								keyList.Add(node.GetAttributeValueByName("Name"));
						}

						// Key names stay null when there are no PropertyRef entries, so callers
						// must allow for a null result from GetKeyNames.
						if (keyList.ItemCount() > 0)
						{
								key = new String[((NamespaceList) keyList).ItemCount()];

								for (i = 0; i < ((NamespaceList) keyList).ItemCount(); i++)
								{
										key[i] = (String) ((NamespaceList) keyList).GetItemAt(i);
								}
						}


						// Each NavigationProperty is read at its own node, counting from 1 until
						// the first missing index, and the parser is returned to the entity node
						// afterwards.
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

				public NamespaceList GetNavigationProperties()
				{
						NamespaceList retVal = navProps;
						return retVal;
				}


		}
}
