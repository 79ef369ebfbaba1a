using System;
using System.Collections;
using System.Threading;

namespace Asn1Codec {
  internal sealed class MultipartRequest : ClientBase {
    public const int BusyErrorCode = 532;
    private const int ActionNone = 0;
    internal const int StateSending = 1;
    private const int ActionReset = 2;
#region Private Fields

    private EntryList m_formVars;
    protected internal MimeMultipartWriter MultipartWriter;
    private ConnectionBase2 m_listener;
    private ResultSetAdapter.ColumnPosition m_action;
#endregion
#region Constructors

    public MultipartRequest(object owner, object settings) : base(owner, settings) {
      m_action = new ResultSetAdapter.ColumnPosition();
      m_action.Index = 0;
      m_action.Descriptor = new EntryList();
      m_formVars = new EntryList();
      if (owner is ConnectionBase2) {
        m_listener = (ConnectionBase2)owner;
      }
      MultipartWriter = new MimeMultipartWriter(null, settings);
      MultipartWriter.SetNeedsLeadingNewline(false);
      MultipartWriter.SetMaxParts(-1);
    }
#endregion
#region Public Methods

    public override void ReleaseResources(bool disposing) {
      if (MultipartWriter != null) {
        MultipartWriter.Dispose();
      }
      base.ReleaseResources(disposing);
    }

    protected internal override string ApplyConfigProperty(IConfigReader config) {
      if (config.r("DontFoldHeaders")) {
        return MultipartWriter.ApplyConfigProperty(config);
      }
      if (config.r("FileVarContentTransferEncoding")) {
        int index = config.Q();
        if (config.i()) {
          return GetFileVar(index).GetFileName2();
        }
        GetFileVar(index).SetFileName2(config.K());
        return "";
      }
      return base.ApplyConfigProperty(config);
    }

    public void AddFileField(string name, string fileName) {
      EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(m_action.Descriptor, new FileAttachment(name, fileName, (StreamAdapter)null, (byte[])null), 933, '\u03B3');
    }

    public void AddFormField(string name, string value) {
      EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(m_formVars, new TextAttachment(name, value), 657, '\u0287');
    }

    public void ResetSession() {
      RunAction(ActionNone);
    }

    public override void ResetState() {
      RunAction(ActionReset);
    }

    public void BuildMultipart() {
      RunAction(StateSending);
    }

    public void SubmitTo(string url) {
      hR(url);
      RunAction(StateSending);
    }

    public TextAttachment GetFormVar(int index) {
      EnsureFormVar(index);
      return (TextAttachment)m_formVars.GetItem(index);
    }

    internal void EnsureFormVar(int index) {
      if (index < 0 || index >= m_formVars.GetCount()) {
        throw new OpmlException(202, "Invalid FormVarIndex.");
      }
      if (m_formVars.GetItem(index) == null) {
        m_formVars.InsertAtIndex(new TextAttachment(), index);
      }
    }

    public EntryList GetFormVars() {
      return m_formVars;
    }

    public int GetFormVarCount() {
      return m_formVars.GetCount();
    }

    public void AddFormVar(TextAttachment formVar) {
      EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(m_formVars, formVar, 609, '\u0277');
    }

    public void TrimFormVars(int index) {
      m_formVars.RemoveAtIndex(index);
    }

    public FileAttachment GetFileVar(int index) {
      EnsureFileVar(index);
      return (FileAttachment)m_action.Descriptor.GetItem(index);
    }

    internal void EnsureFileVar(int index) {
      if (index < 0 || index >= m_action.Descriptor.GetCount()) {
        throw new OpmlException(202, "Invalid FileVarIndex.");
      }
      if (m_action.Descriptor.GetItem(index) == null) {
        m_action.Descriptor.InsertAtIndex(new FileAttachment(), index);
      }
    }

    public EntryList GetFileVars() {
      return m_action.Descriptor;
    }

    public int GetFileVarCount() {
      return m_action.Descriptor.GetCount();
    }

    public void AddFileVar(FileAttachment fileVar) {
      EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(m_action.Descriptor, fileVar, 742, '\u02F0');
    }

    public void TrimFileVars(int index) {
      m_action.Descriptor.RemoveAtIndex(index);
    }

    public int GetState() {
      return m_action.Index;
    }

    public void RunAction(int action) {
      PerformAction(action);
    }

    public override void Ok(string value) {
      hR(value);
      hU(1);
    }

    public override void Os(string value) {
      hR(value);
      hU(3);
    }

    public override void OE(string value) {
      hR(value);
      hU(2);
    }

    public override void OH(string value) {
      hR(value);
      hU(6);
    }
#endregion
#region Events

    public override void RaiseConnectionError(int code, string description) {
      if (m_listener != null) {
        m_listener.OnItemChanged(code, description);
      }
    }

    public override void RaiseStatus(string name, int code, string text, string extra) {
      if (m_listener != null) {
        m_listener.OnItemAdded(name, code, text);
      }
    }

    public override void ReportFlags(string name, bool[] flags) {
      if (m_listener != null) {
        m_listener.OnFlagsChanged(name, flags);
      }
    }

    public override void RaiseClosed(int code, string description) {
      base.RaiseClosed(code, description);
      if (m_listener != null) {
        m_listener.OnItemUpdated(code, description);
      }
    }

    public override void OnErrorReported(int code, string description) {
      if (m_listener != null) {
        m_listener.OnValueChanged(code, description);
      }
    }

    public override void ReportPair(string name, string value) {
      if (m_listener != null && PendingError == null) {
        m_listener.OnNameChanged(name, value);
      }
    }

    public override void ReportRecord(string first, string second, string third, string fourth, string fifth, bool flag) {
      if (m_listener != null && PendingError == null) {
        m_listener.OnRecordChanged(first, second, third, fourth, fifth, flag);
      }
    }

    public override void OnProgress(int index) {
      if (m_listener != null) {
        if (index == 0) {
          m_listener.OnCountChanged(0);
        } else {
          m_listener.OnIndexChanged(index);
        }
      }
    }

    public override void OnDataWritten(int index, long bytes, byte[] data) {
      if (m_listener != null) {
        int percent = ((FileTransferClient)this).Segments[index].S(bytes);
        if (index == 0) {
          m_listener.OnCountChanged(percent);
        } else {
          m_listener.OnPayloadChanged(index, bytes, percent, data);
        }
      }
    }

    public override void OnFinished(int index) {
      if (m_listener != null) {
        if (index == 0) {
          m_listener.OnCountChanged(100);
        } else {
          m_listener.OnItemRemoved(index);
        }
      }
    }

    public override void ReportTriple(int code, string first, string second) {
      if (m_listener != null) {
        m_listener.OnRangeChanged(code, first, second);
      }
    }

    public override void ReportStatus(string name, int code, string text) {
      if (m_listener != null) {
        m_listener.OnEntryChanged(name, code, text);
      }
    }
#endregion
#region Private Methods

    private void SetFormVarCount(int count) {
      if (count < 0) {
        throw new OpmlException(202, "Invalid FormVarCount.");
      }
      m_formVars.TruncateTo(count);
    }

    private void SetFileVarCount(int count) {
      if (count < 0) {
        throw new OpmlException(202, "Invalid FileVarCount.");
      }
      for (int i = m_action.Descriptor.GetCount(); i < count; i++) {
        EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(m_action.Descriptor, new FileAttachment(), 616, '\u027E');
      }
      m_action.Descriptor.TruncateTo(count);
    }

    private void PerformAction(int action) {
      if (action == ActionNone) {
        RaiseInterrupted();
        return;
      }
      object syncRoot;
      ItemForwarder.EnterLock<object>(syncRoot = SyncRoot, '\u0289', 737);
      try {
        if (m_action.Index != 0) {
          throw new OpmlException(BusyErrorCode, "Busy performing current action.");
        }
        GetAlpnExtension();
        m_action.Index = action;
      } finally {
        MelmeTro.ApiOps.Delete.ExitMonitor<object>(syncRoot, 234, 226);
      }
      FileNode tempFile = null;
      try {
        switch (action) {
          case ActionReset:
            SetFormVarCount(0);
            SetFileVarCount(0);
            hU(4);
            break;
          case StateSending:
            MultipartWriter.RunAction(5);
            int formCount = GetFormVarCount();
            int fileCount = GetFileVarCount();
            EntryList parts = MultipartWriter.GetPartsList();
            for (int i = 0; i < formCount; i++) {
              TextAttachment field = GetFormVar(i);
              field.SetBody(BufferHelper.Ux(field.GetBoundary()));
              if (field.GetSourceText()) {
                field.SetRawContentType("");
              }
              field.SetTransferEncodingIndex(0);
              field.SetTransferEncodingName("");
              EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(parts, field, 275, '\u0105');
            }
            for (int i = 0; i < fileCount; i++) {
              FileAttachment file = GetFileVar(i);
              if (ValueHelper.MeasureStringLength<string>(file.GetRoot(), 660, 641) == 0) {
                file.SetMediaType("application/octet-stream");
              }
              if (ValueHelper.MeasureStringLength<string>(file.GetFileName2(), 339, 326) == 0) {
                file.SetTransferEncodingIndex(4);
                file.SetTransferEncodingName("");
              } else {
                file.SetTransferEncodingName(file.GetFileName2());
              }
              EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(parts, file, 634, '\u026C');
            }
            if (formCount + fileCount > 0) {
              tempFile = FileNode.CreateFromArgs("ipw", "tmp");
              MultipartWriter.SetCurrentPartBytes(BufferHelper.Ux(tempFile.GetParentPath()));
              MultipartWriter.RunAction(3);
              hs(MessageFormatter.y<string, string, string>("multipart/form-data; boundary=\"", MultipartWriter.GetCurrentBoundary(), "\"", '\u032E', 770));
              SetTls12SignatureAlgorithms(tempFile.GetParentPath());
            }
            hU(2);
            break;
        }
      } finally {
        if (tempFile != null) {
          try {
            tempFile.TryRemove();
          } catch (Exception) {
            ReportError(new OpmlException(SessionBase.RecordWriteErrorCode, MessageFormatter.y<string, string, string>("Could not delete temporary file \"", tempFile.GetFileName(), "\".", '\u031B', 823)));
          }
        }
        ItemForwarder.EnterLock<object>(syncRoot = SyncRoot, '\u0308', 864);
        try {
          try {
            if (PendingError != null) {
              if (PendingError.GetCode() == 201) {
                try {
                  ProcessConnection(false, false);
                } catch (OpmlException) {
                }
              }
              ((SessionBase)this).ThrowPendingErrors();
            }
          } finally {
            m_action.Index = 0;
            FinishConnectCleanup();
          }
        } finally {
          Monitor.Exit(syncRoot);
        }
      }
    }
#endregion
  }
}
