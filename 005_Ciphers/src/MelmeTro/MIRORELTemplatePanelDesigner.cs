/*
 * Gives the MIRORELTemplatePanel control a fixed HTML placeholder at design time and turns on
 * editing of two templates. The designer host calls Initialize with the component, which fills the
 * collection that TemplateGroups returns.
 */
using MelmeTro;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.Design.WebControls;
using System.Web.UI.WebControls;


namespace MelmeTro {
	public class MIRORELTemplatePanelDesigner : CompositeControlDesigner
	{
		public override TemplateGroupCollection TemplateGroups {
			get {
				return m;

			}
		}


		private TemplateGroupCollection m;

		public MIRORELTemplatePanelDesigner()
			: base() {

			// This stays empty until Initialize adds the group, so TemplateGroups read before then
			// lists nothing.
			m = new TemplateGroupCollection();
		}


		public override string GetDesignTimeHtml() {
			return "<div>\r\n            <h2>MIRORELTemplatePanel</h2>\r\n            <span>Edit the control templates to define how feed \r\n            items are rendered.</span>\r\n         </div>";
		}

		public override void Initialize(IComponent component) {
			base.Initialize(component);

			SetViewFlags(ViewFlags.TemplateEditing, true);

			TemplateGroup group = new TemplateGroup("Templates");
			// The last argument names the component property that each template edits.
			group.AddTemplateDefinition(new TemplateDefinition(this, "Item Template", component, "ItemTemplate"));
			group.AddTemplateDefinition(new TemplateDefinition(this, "Empty Template", component, "EmptyTemplate"));

			m.Add(group);
		}
	}
}
