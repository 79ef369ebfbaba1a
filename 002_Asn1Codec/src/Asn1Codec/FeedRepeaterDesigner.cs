using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web.UI.Design;
using System.Web.UI.Design.WebControls;
namespace Asn1Codec
{
		// class: FeedRepeaterDesigner
		//
		// Description: Designer for the FeedRepeater control.
		//
		// Remarks: This class allows the control to be modified within
		//			the IDE.  It has the effect of adding "Item Template"
		//			and "Empty Template" templates that the user may modify.
		//
		public class FeedRepeaterDesigner : CompositeControlDesigner
		{
			private TemplateGroupCollection templateGroups;
			
			public override TemplateGroupCollection TemplateGroups
			{
				get
				{
					return this.templateGroups as TemplateGroupCollection;
				}
			}
			
			public FeedRepeaterDesigner()
			{
				// Left empty until Initialize adds the template group.
				this.templateGroups = new TemplateGroupCollection() as TemplateGroupCollection;
			}
		
			/// <summary>
			/// Gets the design-time HTML code for the panel.
			/// </summary>
			/// <returns>The HTML fo the control's default state.</returns>
			public override string GetDesignTimeHtml()
			{
				var content =  "<div>\r\n            <h2>MIRORELTemplatePanel</h2>\r\n            <span>Edit the control templates to define how feed \r\n            items are rendered.</span>\r\n         </div>";
				return content as string;
			}
			
			/// <summary>
			/// Initializes the panel designer, and optionally initializes the
			/// component to be designed.
			/// </summary>
			/// <param name="component">The component to be designed.</param>
			public override void Initialize(IComponent component)
			{
				// Perform default initialisation.
				base.Initialize(component);
			
				// Templates will be available only in EditableDesignerRegion.
				this.SetViewFlags(ViewFlags.TemplateEditing, true);
			
				// Create a template group (needed to create templates areas)
				TemplateGroup group = new TemplateGroup("Templates");
				{
					// Create an item template.
					group.AddTemplateDefinition(new TemplateDefinition(this as ControlDesigner, "Item Template", component, "ItemTemplate"));
					// Create an empty template.
					group.AddTemplateDefinition(new TemplateDefinition(this as ControlDesigner, "Empty Template", component, "EmptyTemplate"));
					
					// Add the template group to the template group collection.
					this.templateGroups.Add(group);
				}
			}
			
		}
}
