/*
 * Holds a profile record behind get/set pairs. Label, location, comment, tag, category,
 * description, enabled and options live in private fields. Data, version, name, caption, summary,
 * note, alias, prefix and suffix are stored in the ExportablePacket.ProfileRecord held in XMPPAD,
 * so that record picks up every change made through those setters. The constructor gives each
 * string an empty value, the data an empty array, the version zero, enabled false and options a
 * new NamespaceList. As a result, no getter returns null until a setter stores one.
 */
using System;

namespace Asn1Codec {

  internal sealed class AccountProfile {

    private string rLabel;
    private string rLocation;
    private string rComment;
    private string rTag;
    private string rCategory;
    private string rDescription;
    private bool rEnabled;
    private NamespaceList rOptions;
    /// <summary>
    /// Created once in the constructor and never replaced, so every getter that reads through it
    /// sees the value from the most recent matching setter.
    /// </summary>
    private ExportablePacket.ProfileRecord XMPPAD;

    internal AccountProfile () {
      // The record must exist before the assignments below, since half of the defaults are written
      // into it rather than into this class.
      XMPPAD = new ExportablePacket.ProfileRecord();
      byte[] tData = new byte[0];
      XMPPAD.Data = tData;
      int tVersion = 0;
      XMPPAD.Version = tVersion;
      string tName = "";
      XMPPAD.Name = tName;
      rLabel = "";
      rLocation = "";
      rComment = "";
      rTag = "";
      string tCaption = "";
      XMPPAD.Caption = tCaption;
      string tSummary = "";
      XMPPAD.Summary = tSummary;
      string tNote = "";
      XMPPAD.Note = tNote;
      rCategory = "";
      string tAlias = "";
      XMPPAD.Alias = tAlias;
      rDescription = "";
      string tPrefix = "";
      XMPPAD.Prefix = tPrefix;
      string tSuffix = "";
      XMPPAD.Suffix = tSuffix;
      rEnabled = false;
      rOptions = new NamespaceList();
    }
    /// <summary>
    /// Returns whatever array the record currently holds: an empty array until SetData is called.
    /// </summary>
    public byte[] GetData() {
      byte[] tData = XMPPAD.Data;
      return tData;
    }
    /// <summary>
    /// This is the only setter that does not store its argument as given. The input, null included,
    /// goes through TextCodec3.CopyBytesOrEmpty first.
    /// </summary>
    public void SetData(byte[] pData) {
      byte[] tData1 = TextCodec3.CopyBytesOrEmpty(pData);
      XMPPAD.Data = tData1;
    }
    public string GetName() {
      string tName = XMPPAD.Name;
      return tName;
    }
    public void SetName(string pName) {
      XMPPAD.Name = pName;
    }
    public string GetLabel() {
      string tLabel = rLabel;
      return tLabel;
    }
    public void SetLabel(string pLabel) {
      rLabel = pLabel;
    }
    public NamespaceList GetOptions() {
      NamespaceList tOptions = rOptions;
      return tOptions;
    }
    /// <summary>
    /// Keeps the caller's list reference, so later edits to that list made elsewhere are seen here.
    /// Passing null replaces the empty list the constructor set.
    /// </summary>
    public void SetOptions(NamespaceList pOptions) {
      rOptions = pOptions;
    }
    public string GetLocation() {
      string tLocation = rLocation;
      return tLocation;
    }
    public void SetLocation(string pLocation) {
      rLocation = pLocation;
    }
    public string GetComment() {
      string tComment = rComment;
      return tComment;
    }
    public void SetComment(string pComment) {
      rComment = pComment;
    }
    public string GetTag() {
      string tTag = rTag;
      return tTag;
    }
    public void SetTag(string pTag) {
      rTag = pTag;
    }
    public int GetVersion() {
      int tVersion = XMPPAD.Version;
      return tVersion;
    }
    public void SetVersion(int pVersion) {
      int tVersion = pVersion;
      XMPPAD.Version = tVersion;
    }
    public string GetCaption() {
      string tCaption = XMPPAD.Caption;
      return tCaption;
    }
    public void SetCaption(string pCaption) {
      XMPPAD.Caption = pCaption;
    }
    public string GetSummary() {
      string tSummary = XMPPAD.Summary;
      return tSummary;
    }
    public void SetSummary(string pSummary) {
      string tSummary = pSummary;
      XMPPAD.Summary = tSummary;
    }
    public string GetNote() {
      string tNote = XMPPAD.Note;
      return tNote;
    }
    public void SetNote(string pNote) {
      string tNote = pNote;
      XMPPAD.Note = tNote;
    }
    public string GetCategory() {
      string tCategory = rCategory;
      return tCategory;
    }
    public void SetCategory(string pCategory) {
      rCategory = pCategory;
    }
    public string GetAlias() {
      string tAlias = XMPPAD.Alias;
      return tAlias;
    }
    public void SetAlias(string pAlias) {
      string tAlias = pAlias;
      XMPPAD.Alias = tAlias;
    }
    public string GetDescription() {
      string tDescription = rDescription;
      return tDescription;
    }
    public void SetDescription(string pDescription) {
      rDescription = pDescription;
    }
    public string GetSuffix() {
      string tSuffix = XMPPAD.Suffix;
      return tSuffix;
    }
    public void SetSuffix(string pSuffix) {
      string tSuffix = pSuffix;
      XMPPAD.Suffix = tSuffix;
    }
    public string GetPrefix() {
      string tPrefix = XMPPAD.Prefix;
      return tPrefix;
    }
    public void SetPrefix(string pPrefix) {
      string tPrefix = pPrefix;
      XMPPAD.Prefix = tPrefix;
    }
    public bool IsEnabled() {
      bool tEnabled = rEnabled;
      return tEnabled;
    }
    public void SetEnabled(bool pEnabled) {
      rEnabled = pEnabled;
    }
  }
}
