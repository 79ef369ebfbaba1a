/*
 * Declares a public sink made of two groups. The first holds the four archive callbacks
 * ZipFileOptions also declares, leaving out OnEntryStarted. The second holds the twelve document
 * callbacks IXmlListener declares apart from OnXPath, with the same signatures.
 */
namespace Asn1Codec
{
  public interface IDocumentEventSink
  {
    void OnDataWritten(byte[] data, string name, long size, int percent);


    /// <summary>
    /// flags is an array shared with the caller, so an implementation's element writes are visible
    /// after the call; the same holds for OnFlagsRead.
    /// </summary>
    void OnNamesRead(string[] names, bool[] flags);

    void OnFlagsRead(int count, bool[] flags);


    void OnCountRead(int count);


    void OnError(int code, string description);

    void OnCharacters(string text);

    void OnComment(string text);

    void OnEndElement(string namespaceUri, string element, string qualifiedName, bool isEmpty);

    void OnEndPrefixMapping(string prefix);

    void OnEntity(string name, string[] values);

    void OnIgnorableWhitespace(string text);

    void OnJson(string text);

    void OnMeta(string text);

    void OnProcessingInstruction(string target, string data);

    void OnStartElement(string namespaceUri, string element, string qualifiedName, bool isEmpty);

    void OnStartPrefixMapping(string prefix, string uri);
  }
}
