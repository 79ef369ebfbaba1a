/*
 * Implements mirorel:else. At construction it checks that the parent node is an if, match, call or
 * restrict directive and that the node has no attributes. At run time it executes each child
 * directive in order. When compiled, it writes a marker comment and compiles the same children,
 * but only for DefaultCodeBuilder. The explicit Directive methods forward to Render and Visit.
 */
using System.Data.SqlClient;
using System.Data.Common;
using System.Web;
using MelmeTro;

namespace Ciphers {
  // Handles the mirorel:else keyword.
  internal sealed class ElseHandler : Directive {
    /// <summary>
    /// state.Context holds the node this handler was built from, and both Render and VisitDefault
    /// walk its children.
    /// </summary>
    private AesKeyDeriver.KeyContext state = new AesKeyDeriver.KeyContext();

    public ElseHandler(FeedNode node) {
      bool valid;
      CommandBase baseNode = node;
      this.state.Context = (object) baseNode as FeedNode;

      StatementParser.CreateStatement(this.state.Context.GetParent());
      valid = this.state.Context.GetParent().tag is IfKeyword || this.state.Context.GetParent().tag is MatchDirective || this.state.Context.GetParent().tag is MirorelCallKeyword || this.state.Context.GetParent().tag is RestrictRule;
      if (!valid) {
        throw new LocatedMirorelException("mirorel:else", "mirorel:else can not be used here.", this.state.Context);
      }

      // A null attribute list counts as having none.
      valid = node.entries == null || node.entries.Y() == 0;
      if (!valid) {
        throw new LocatedMirorelException("mirorel:else", "mirorel:else should not have any attributes.", this.state.Context);
      }
    }

    public void Render(FeedContext context) {
      context.NotifyListener();
      // The depth is set from this node's kind before any child runs, so the children execute at
      // that depth.
      context.SetDepth(this.state.Context.kind);
      ObjectList children = (ObjectList) this.state.Context.GetChildren();
      ListEnumerator it = children.CreateEnumerator();
      while (it.HasNext()) {
        FeedNode child = (FeedNode) it.Next();
        // Children whose tag is null are skipped; the rest execute in list order.
        Directive directive = (Directive) child.tag;

        if (directive != null) {
          directive.Execute(context);
        }
      }
    }

    public void Visit(CodeBuilder builder) {
      // Only the default builder is supported. Any other builder reports mirorel:else as unsupported.
      if (builder is DefaultCodeBuilder) { VisitDefault((DefaultCodeBuilder) builder); }
      else builder.ThrowUnsupported("mirorel:else");
    }

    /// <summary>
    /// Mirrors Render: it compiles the same children in the same order and skips null tags.
    /// </summary>
    private void VisitDefault(DefaultCodeBuilder builder) {
      builder.WriteComment("mirorel:else").NewLine();

      ObjectList children = (ObjectList) this.state.Context.GetChildren();
      ListEnumerator it = children.CreateEnumerator();
      while (it.HasNext()) {
        FeedNode child = (FeedNode) it.Next();
        Directive directive = (Directive) child.tag;

        if (directive != null) {
          directive.Compile(builder);
        }
      }
    } // END method VisitDefault

    /// <summary>
    /// Assigns the command only when key1 ^ key2 equals 5; otherwise the adapter is left unchanged.
    /// </summary>
    internal static void SetSelectCommand<T0, T1>(T0 adapter, T1 command, char key1, short key2) where T0 : DbDataAdapter where T1 : DbCommand {
      if ((key1 ^ key2) - 5 == 0) {
        adapter.SelectCommand = (DbCommand) command;
      }
    }

    void Directive.Execute(FeedContext context)
    {
        Render(context);
    }

    void Directive.Compile(CodeBuilder builder)
    {
        Visit(builder);
    }
  } // END class ElseHandler

} // END namespace Ciphers
