/*
 * Extends the WinForms PropertyGrid with two toolbar toggle buttons and a context-menu item. The
 * buttons filter the grid to properties carrying a given attribute, and the menu item switches
 * password-style masking on and off. The grid owns a PasswordAttributeFilter and a
 * PropertyGridRefresher that share that filter. A menu toggle or a value edit sets the filter's
 * ShowPassword flag, then the refresher walks the grid's internal entry tree through reflection
 * and overwrites each entry's PasswordPropertyTextAttribute in place before the grid repaints. The
 * required-attribute filter instead goes through the public BrowsableAttributes collection,
 * rebuilt as a new AttributeCollection on each change and reapplied on every selection change. An
 * abstract DbCommand base is also declared here for subclasses to complete.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Resources;
using System.Reflection;
using System.ComponentModel;


#region MySQLCustomTypeDescriptionDesigner

namespace SqlFunctions
{

    // Summary:
    //     Displays a visible property grid control with editable properties.
    internal sealed class
        PasswordPropertyGrid : PropertyGrid
    {
        /// <summary>
        /// Its Checked state is the single record of the show/hide password choice, read on each
        /// click of the item and again after each property edit.
        /// </summary>
        private ToolStripMenuItem
            showPasswordMenuItem;

        private ContextMenuStrip
            passwordContextMenu;

        private PropertyGridRefresher refresher;

        /// <summary>
        /// Created after the toolbar loop and handed to the refresher, so the grid and the
        /// refresher always act on this one filter instance.
        /// </summary>
        private PasswordAttributeFilter passwordFilter;

        /// <summary>
        /// With no required attribute, ApplyBrowsableFilters returns early, so the Show Required
        /// button changes its check state but never the filtering.
        /// </summary>
        public PasswordPropertyGrid()
            : this((Attribute)null)
        {
        }

        // Summary:
        //     Raises the System.Windows.Forms.PropertyGrid.SelectedObjectsChanged event.
        //
        // Parameters:
        //   e:
        //     A System.EventArgs object that contains the event data.
        protected override void OnSelectedObjectsChanged(EventArgs e)
        {
            // Any new selection clears the required filter and then reapplies it from the current
            // button checked states, which are left as they were.
            base.OnSelectedObjectsChanged(e);
            RemoveBrowsableAttribute(requiredAttribute);
            ApplyBrowsableFilters();
        }

        /// <summary>
        /// Passing no ResourceManager means texts fall back to the built-in defaults and images
        /// come from manifest resources of this assembly.
        /// </summary>
        public PasswordPropertyGrid(Attribute
            attribute)
            : this(attribute, (ResourceManager)null)
        {
        }

        /// <summary>
        /// Stays null when the grid has no ToolStrip child; ApplyBrowsableFilters checks for that
        /// before using it.
        /// </summary>
        private
            ToolStripButton
            showRequiredButton = null;

        private ToolStripButton
            showAllButton = null;

        /// <summary>
        /// The attribute used as the "required" marker; null disables the required filter entirely.
        /// </summary>
        private Attribute requiredAttribute = null;

        public PasswordPropertyGrid(Attribute
            attribute, ResourceManager resources)
        {
            ToolStrip toolStrip;
            ToolStripSeparator
                separator;

            // For each ToolStrip among the grid's child controls, adds the filter buttons and
            // wires up the password context menu.
            foreach (Control
            item in Controls)
            {
                if (item is ToolStrip
                )
                {
                    toolStrip = item as ToolStrip
                        ;
                    separator = new ToolStripSeparator
                        ();
                    // Every item is inserted at index 0, so the final order reads Show Required,
                    // Show All, separator, then the grid's own toolbar items.
                    toolStrip.Items.Insert(0, separator);
                    showAllButton =
                        new ToolStripButton();
                    showAllButton.Text =
                        ResXValue(resources, "showAllButton.Text", "Show All");
                    showAllButton.ToolTipText =
                        ResXValue(resources, "showAllButton.ToolTipText", "Show All");
                    // CheckOnClick is off on both filter buttons because FilterButton_Click sets
                    // both check states itself.
                    showAllButton.CheckOnClick = false
                        ;
                    // Show All starts checked and Show Required unchecked; from then on
                    // FilterButton_Click keeps exactly one of the two checked.
                    showAllButton.Checked = true
                        ;
                    showAllButton.Image = ResXImage(resources, "ShowAllButton.png");
                    showAllButton.Click += new
                        EventHandler
                        (FilterButton_Click);
                    showRequiredButton = new ToolStripButton
                        ();
                    showRequiredButton.Text =
                        ResXValue(resources, "showRequiredButton.Text", "Show Required");
                    showRequiredButton.ToolTipText =
                        ResXValue(resources, "showRequiredButton.ToolTipText", "Show Required");
                    showRequiredButton.CheckOnClick = false
                        ;
                    showRequiredButton.Checked = false
                        ;
                    showRequiredButton.Image = ResXImage(resources, "ShowRequiredButton.png");
                    showRequiredButton.Click +=
                        new EventHandler(FilterButton_Click);
                    toolStrip.Items.Insert(0, showAllButton);
                    toolStrip.Items.Insert(0, showRequiredButton);
                    if (attribute != null
                        )
                    {
                        requiredAttribute = attribute;
                    }

                    showPasswordMenuItem = new ToolStripMenuItem
                        ();
                    passwordContextMenu = new
                        ContextMenuStrip();
                    passwordContextMenu.Items.AddRange(new ToolStripItem[] { showPasswordMenuItem });
                    passwordContextMenu.Name =
                        "I";
                    passwordContextMenu.Size = new System.Drawing.Size(153, 48);
                    showPasswordMenuItem.Checked = false;
                    // Unlike the filter buttons, this item flips its own check state when clicked,
                    // and ShowPasswordMenuItem_Click reads the result.
                    showPasswordMenuItem.CheckOnClick
                        = true;
                    showPasswordMenuItem.Name = "showPaswordToolStripMenuItem";
                    showPasswordMenuItem.Size = new System.Drawing.Size
                        (152, 22);
                    showPasswordMenuItem.Text = ResXValue(resources, "showPaswordToolStripMenuItem.Text", "Show Password"
                        );
                    showPasswordMenuItem.Click += new EventHandler(ShowPasswordMenuItem_Click);
                    // Replaces whatever context menu the grid had before.
                    ContextMenuStrip = passwordContextMenu;
                    // Show Required is still unchecked at this point, so this can only remove a
                    // matching required attribute already present in BrowsableAttributes.
                    ApplyBrowsableFilters();
                }
            }

            passwordFilter = new PasswordAttributeFilter
                ();
            // Because the refresher holds this same filter, changing ShowPassword directly changes
            // what the refresher writes into the entries.
            refresher = new PropertyGridRefresher(this, passwordFilter);
        }

        // Summary:
        //     Raises the System.Windows.Forms.Control.Layout event.
        //
        // Parameters:
        //   e:
        //     A System.Windows.Forms.LayoutEventArgs that contains the event data.
        protected override void OnLayout(LayoutEventArgs
            e
            )
        {
            ToolStrip
                toolStrip;

            foreach (Control
                    item in Controls)
            {
                if (item is ToolStrip
                    )
                {
                    toolStrip = item as ToolStrip
                        ;
                    // Each toolbar is resized to its preferred size before the base class lays out
                    // the rest, so its bounds track its items, including the inserted buttons.
                    toolStrip.Size = toolStrip.GetPreferredSize(Size.Empty);
                }
            }

            base.OnLayout
                (e);
        }

        // Summary:
        //     Raises the System.Windows.Forms.PropertyGrid.PropertyValueChanged event.
        //
        // Parameters:
        //   e:
        //     A System.Windows.Forms.PropertyValueChangedEventArgs that contains the event data.
        protected override void OnPropertyValueChanged(PropertyValueChangedEventArgs
            e
            )
        {
            base.OnPropertyValueChanged(e
                );
            // After every edit, the current menu state is pushed through the filter and refresher
            // again, so entries affected by the edit get the same masking as the rest.
            SetPasswordVisible(showPasswordMenuItem.Checked);
        }

        // Summary:
        //     Gets the string with the specified key from the ResourceManager; if the
        //     ResourceManager is null or the key does not exist, it returns <paramref name="defaultValue"/>.
        //
        // Parameters:
        //   resX:
        //     The ResourceManager to search.
        //
        //   propName:
        //     The resource key of the string to load.
        private static string ResXValue(ResourceManager resX, string propName, string defaultValue)
        {
            string
                value = null;
            if (resX != null
            )
            {
                value = resX.GetString(propName);
            }

            // Example: ResXValue(null, "showAllButton.Text", "Show All") returns "Show All". A
            // ResourceManager that has no string for the key also yields the default.
            return value == null ? defaultValue : value;
        }

        // Summary:
        //     Gets the System.Drawing.Image with the specified key from the ResourceManager;
        //     if the ResourceManager is null or the key does not exist, it returns the Image
        //     from the library assembly.
        //
        // Parameters:
        //   resX:
        //     The ResourceManager to search.
        //
        //   imageName:
        //     The key of the System.Drawing.Image to get from the ResourceManager.
        private System.Drawing.Image ResXImage(ResourceManager resX, string imageName)
        {
            System.Drawing.Image image;
            if (
                resX != null)
            {
                // The "as" cast means a resource under that key that is not an Image also falls
                // through to the assembly fallback.
                image = resX.GetObject(imageName) as System.Drawing.Image;
                if (image !=
                    null)
                {
                    return image;
                }
            }

            // The fallback reads a manifest resource named exactly imageName from the assembly of
            // the runtime type, so that resource must exist for the Bitmap to be built.
            return new System.Drawing.Bitmap(this.GetType().Assembly.GetManifestResourceStream
                (imageName));
        }

        private void FilterButton_Click(object
            sender, EventArgs
            e
            )
        {
            // The pair works like radio buttons: the clicked button becomes checked and the other
            // is set to the opposite. Example: clicking Show Required sets it true and Show All
            // false; clicking Show All then sets Show Required false. Clicking the button that is
            // already checked leaves both states as they were.
            if (sender is ToolStripButton)
            {
                ToolStripButton button
                    = sender as ToolStripButton
                        ;
                button.Checked = true;
                if (button.Equals(showRequiredButton))
                {
                    showAllButton.Checked
                        = !showRequiredButton.Checked;
                }
                else
                {
                    showRequiredButton.Checked = !showAllButton.Checked;
                }
            }

            // Runs even when the sender is not a ToolStripButton, in which case the states are
            // simply reapplied.
            ApplyBrowsableFilters();
        }

        private void ShowPasswordMenuItem_Click(object sender, EventArgs e)
        {
            // CheckOnClick has already flipped the item's Checked state by the time Click is
            // raised, so this reads the new choice.
            SetPasswordVisible(showPasswordMenuItem.Checked);
        }

        // Summary:
        //     Shows or hides the password value.
        //
        // Parameters:
        //   passwordVisible:
        //     Value indicating if the Password should be displayed or not.
        private void SetPasswordVisible(bool
            passwordVisible
            )
        {
            // The flag is set before the refresher rewrites the attributes, and Refresh repaints
            // afterwards so the new masking becomes visible.
            passwordFilter.ShowPassword = passwordVisible;
            refresher.RefreshPropertyEntries();
            Refresh();
        }

        // Summary:
        //     Applys the browsable filters.
        private void ApplyBrowsableFilters()
        {
            // Does nothing without a toolbar or without a required attribute.
            if (showRequiredButton != null
                && requiredAttribute != null
                )
            {
                // The attribute is added only when missing and removed only when present, so
                // repeated calls never stack duplicates.
                if (showRequiredButton.Checked && !BrowsableAttributes.Matches(requiredAttribute))
                {
                    AddBrowsableAttribute(requiredAttribute);
                }
                else if
                    (!showRequiredButton.Checked && BrowsableAttributes.Matches(requiredAttribute))
                {
                    RemoveBrowsableAttribute(requiredAttribute);
                }
            }
        }

        // Summary:
        //     Adds an attribute to the current browsable attributes list.
        //
        // Parameters:
        //   attr:
        //     Attribute to be added to the list.
        private void AddBrowsableAttribute(Attribute
            attr
            )
        {
            if (attr == null
                )
                return;

            // AttributeCollection has no Add, so the attributes are copied into a new array one
            // longer, attr fills the last slot, and the grid receives a new collection. Example:
            // with 2 browsable attributes, the array has 3 slots and attr goes at index 2.
            Attribute[] attributes = new
                Attribute[
                    BrowsableAttributes.Count + 1];
            BrowsableAttributes.CopyTo(attributes, 0);
            attributes[
                BrowsableAttributes.Count] = attr;
            BrowsableAttributes = new
                AttributeCollection(attributes
                    );
        }

        // Summary:
        //     Removes the attribute of the types of the current attribute from the current
        //     browsable attributes list.
        //
        // Parameters:
        //   attr:
        //     Attribute with the same type as the ones need to be removed of the list.
        private void RemoveBrowsableAttribute(Attribute attr)
        {
            if (attr == null)
                return;
            var set
                = new List<Attribute
                >();
            // Matching is by exact runtime type, not by value, so every attribute of attr's type
            // is dropped whatever its value, while subclasses of that type are kept.
            foreach (Attribute a in BrowsableAttributes)
            {
                if (!a.GetType
                    ().Equals(attr.GetType()))
                {
                    set.Add(a);
                }
            }

            BrowsableAttributes = new
                AttributeCollection(set.ToArray())
                ;
        }

        /// <summary>
        /// Only forwards the event to the base class.
        /// </summary>
        protected override
            void
            OnVisibleChanged
            (EventArgs
            e
            )
        {
            base.OnVisibleChanged
                (
                    e
                );
        }
    }
}

#endregion MySQLCustomTypeDescriptionDesigner
#region MySQLCustomPasswordPropertyTextAttribute

namespace SqlFunctions
{
    /// <summary>
    /// Rewrites PasswordPropertyTextAttribute values according to ShowPassword and leaves every
    /// other attribute untouched.
    /// </summary>
    internal
        sealed
            class PasswordAttributeFilter : IAttributeFilter
    {
        /// <summary>
        /// Read by ApplyPasswordFilter on each call; false means password text is masked.
        /// </summary>
        public bool
            ShowPassword = false;
        public
            PasswordAttributeFilter()
        {
            ShowPassword = false
                ;
        }

        // Summary:
        //     Matches the PasswordPropertyText display attribute value to the local variable
        //     ShowPassword.
        //
        // Parameters:
        //   c:
        //     The attribute value to match if its a PasswordPropertyText.
        public Attribute ApplyPasswordFilter(
            Attribute c)
        {
            // Every PasswordPropertyTextAttribute is replaced whatever its original value. With
            // ShowPassword false, even an entry marked No comes back as Yes and is shown masked;
            // with it true, every such entry comes back as No.
            if (c is
                System.ComponentModel.PasswordPropertyTextAttribute)
            {
                if (!this.ShowPassword)
                {
                    return PasswordPropertyTextAttribute.Yes;
                }
                else
                {
                    return System.ComponentModel.PasswordPropertyTextAttribute.No;
                }
            }

            return c;
        }
    }
}

#endregion MySQLCustomPasswordPropertyTextAttribute

#region MySQLCustomGridViewDesigner

namespace SqlFunctions
{
    /// <summary>
    /// Reaches into a PropertyGrid's non-public entry objects through reflection and rewrites each
    /// entry's attribute array with the filter's output.
    /// </summary>
    internal sealed class
        PropertyGridRefresher
    {
        private PropertyGrid _pProperty;
        private IAttributeFilter _attributeFilter;
        public PropertyGridRefresher(PropertyGrid
            c, IAttributeFilter e
            )
        {
            _pProperty =
                c;
            _attributeFilter = e;
        }

        // Summary:
        //     Sets the grid view type descriptor for the object values.
        public void RefreshPropertyEntries()
        {
            // Any reflection or invocation failure is swallowed. The refresh then stops quietly,
            // and entries already rewritten keep their new attributes.
            try
            {
                // currentPropEntries is a non-public PropertyGrid field; if it is absent or not a
                // collection, the method returns without changing anything.
                FieldInfo fieldInfo =
                    typeof(PropertyGrid).GetField("currentPropEntries", BindingFlags.Instance | BindingFlags
                        .NonPublic);
                if (fieldInfo == null)
                    return;
                ICollection
                    list = fieldInfo.GetValue(_pProperty) as ICollection;
                if (list == null)
                    return;
                VisitEntries(list
                    );
            }
            catch (Exception) { }
        }

        // Summary:
        //     Iterates through the property grid entrie collection and its sub-child property
        //     grid entries collection.
        private void VisitEntries(ICollection collection)
        {
            // Walks depth-first: each entry is filtered before its children, which come from the
            // non-public ChildCollection property. Entries lacking that property, or whose value
            // is not a collection, are treated as leaves.
            foreach (object
                    variable in
                collection)
            {
                ApplyFilter(variable);
                PropertyInfo propertyInfo = variable.GetType().GetProperty(
                    "ChildCollection", BindingFlags.Instance | BindingFlags.NonPublic);
                if (propertyInfo == null)
                    continue;
                MethodInfo methodInfo = propertyInfo.GetGetMethod(true);
                if (methodInfo == null)
                    continue;
                ICollection
                    collection1 = methodInfo.Invoke(variable, (object[])null) as ICollection;
                if (collection1 != null
                    )
                    VisitEntries(collection1
                        );
            }
        }

        // Summary:
        //     Sets the grid view type descriptor for the object value.
        private void ApplyFilter(object obj
            )
        {
            if (obj == null
                )
                return;
            // Each entry's attributes come from its non-public Attributes property; any missing
            // step returns without change for that entry only.
            PropertyInfo
                fieldInfo =
                    obj.GetType().GetProperty("Attributes", BindingFlags.Instance | BindingFlags.NonPublic);
            if (fieldInfo
                == null
                )
                return;
            MethodInfo methodInfo = fieldInfo.GetGetMethod(true);
            if (methodInfo
                == null
                )
                return;
            AttributeCollection attributeCollection = methodInfo.Invoke(
                obj, (object[])null) as AttributeCollection;
            if (attributeCollection == null
                )
                return;
            // The array behind the collection is read from AttributeCollection's non-public
            // _attributes field and edited in place. The entry therefore keeps the same collection
            // object and sees the new attributes without any reassignment.
            FieldInfo fieldInfo1 =
                typeof(AttributeCollection).GetField("_attributes", BindingFlags.Instance | BindingFlags
                    .NonPublic);
            if (fieldInfo1 == null
                )
                return;
            Attribute[] attributeArray = fieldInfo1
                .GetValue(attributeCollection) as Attribute[];
            if (attributeArray == null
                )
                return;
            for
                (int i = 0; i < attributeArray.Length; i++)
            {
                // With a null filter the loop ends at the first element, leaving the array
                // unchanged.
                if (_attributeFilter == null
                    )
                    return;
                Attribute attribute = attributeArray[i];
                attributeArray[i] =
                    _attributeFilter.ApplyPasswordFilter(attribute
                        );
            }
        }
    }
}

#endregion MySQLCustomGridViewDesigner
#region Partial MySQLMigratedSourceClass

namespace SqlFunctions
{
    /// <summary>
    /// Abstract DbCommand base that leaves two members to derived commands in this assembly. One
    /// returns an EvdeFen.Sql.QueryParameterCollection; the other returns an EvdeFen.Sql.SqlParser
    /// for a given string.
    /// </summary>
    public abstract
            class
            DataCommandBase : System.Data.Common.DbCommand
    {
        internal abstract
            EvdeFen.Sql.QueryParameterCollection DeriveParameters();
        /// <summary>
        /// Internal reader field open to code in this assembly; the class itself neither sets nor
        /// reads it.
        /// </summary>
        internal System.Data.Common.DbDataReader dataReader;

        internal abstract EvdeFen.Sql.SqlParser GetSqlParser(string p0);
    }
}

#endregion Partial MySQLMigratedSourceClass
