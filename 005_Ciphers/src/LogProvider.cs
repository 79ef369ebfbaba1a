using System;
using System.Web;
using System.Xml;
using System.Data;
using System.Security;
using System.Data.Common;
using System.Collections;
using System.Web.SessionState;
using MelmeTro;
using System.ComponentModel;

namespace Ciphers {
  // Log messages.
  internal sealed class LogProvider : Asn1Codec.ItemBase {
    public static string LogKey = "_log";
    internal Asn1Codec.DiagnosticLogger logWriter = null;
    internal Asn1Codec.RequestContext host = null;
    internal string infoMessage = "";
    internal string errorMessage = "";
    internal string warningMessage = "";

    public LogProvider(Asn1Codec.RequestContext context) {
      this.ItemName = LogKey;
      host = context;
    }

    // Log configuration has only one instance.
    public override Asn1Codec.FeedElement CloneSelected(string pattern, bool flag) {
      return (Asn1Codec.FeedElement)this;
    }

    // Get the matching log property value based on the name.
    public override string ResolveValue(string name, bool flag) {
      object message;
      if (ObjectStack.AreStringsEqual<string, string>(CsvWriter.TransformValue<string>(name, 250, 224), "info", 468, 426)) {
        message = this.infoMessage;
      } else if (ObjectStack.AreStringsEqual<string, string>(CsvWriter.TransformValue<string>(name, 590, 596), "error", 900, 1018)) {
        message = errorMessage;
      } else if (CsvWriter.TransformValue<string>(name, 541, 519).Equals("warning")) {
        message = this.warningMessage;
      }
      else message = null;

      return (string) message;
    }

    // Populate the matching parameter object.
    public override void SetAttribute(string name, string value) {
      // The logger is fetched lazily from the host on the first set.
      if (logWriter == null) {
        logWriter = host.config;
      }

      // With no logger, sets are ignored and the stored messages stay unchanged. Unknown names are
      // ignored as well.
      if (logWriter != null) {
        if (ObjectStack.AreStringsEqual<string, string>(CsvWriter.TransformValue<string>(name, 496, 490), "info", 786, 876)) {
          this.infoMessage = value;
          logWriter.WriteEntry((host.output.ScriptPath == null ? "" : host.output.ScriptPath), "info", value);
        } else if (ObjectStack.AreStringsEqual<string, string>(CsvWriter.TransformValue<string>(name, 286, 260), "error", 321, 319)) {
          errorMessage = value;
          logWriter.WriteEntry((host.output.ScriptPath == null ? "" : host.output.ScriptPath), "error", value);
        } else if (ObjectStack.AreStringsEqual<string, string>(CsvWriter.TransformValue<string>(name, 451, 473), "warning", 637, 515)) {
          this.warningMessage = value;
          logWriter.WriteEntry((host.output.ScriptPath == null ? "" : host.output.ScriptPath), "warning", value);
        }
      }
    }

    // Return all the log properties.
    public override Asn1Codec.ObjectStack2 SelectItems(string pattern, bool flag) {
      Asn1Codec.ObjectStack2 log = new Asn1Codec.ObjectStack2();
      FinallyElement.AppendItem<object, ArrayList>(log, "error", 583, 'Ȃ');
      FinallyElement.AppendItem<object, ArrayList>(log, "info", 239, 'ª');
      FinallyElement.AppendItem<object, ArrayList>(log, "warning", 633, 'ȼ');

      return log;
    }

  } // END class LogProvider
}
