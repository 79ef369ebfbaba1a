/*
 * Builds the exceptions this provider throws from numeric error codes and fixed English messages,
 * and every one of them is an APIServerException. The static getLocalizedString turns a code into
 * its message. CreateFromCode, CreateFromMessage and CreateDbException combine a code, some text
 * and an optional inner exception, then pass them to CreateApiException. A single instance
 * (sInstance) is created when the type initializes and holds a catalog that maps message texts to
 * "TBD". GetLocalizedString reads that catalog, and FormatMessage hands the instance to
 * LocalizationContext.
 */
namespace Asn1Codec {
using System;
using System.Web;
using System.Security;
using System.Data.Common;
using System.Data.CData.APIServer;

public class ApiExceptionFactory : ResourceBase {
public const int TimeoutErrorCode=101;		
public const int ConnectionOpenErrorCode=200;		
public const int ClosedConnectionErrorCode=201;		
public const int NoConnectionErrorCode=240;
public const int ClosedReaderErrorCode=300;
public const int ReadRequiredErrorCode=301;		
public const int EndOfResultErrorCode=302;		
/// <summary>
/// This code has no case in getLocalizedString, so it resolves to an empty message.
/// </summary>
public const int InvalidOperationErrorCode=400;
public const int NullValueErrorCode=401;		
public const int OfflineErrorCode=450;		
public const int UnknownServerErrorCode=500;			

						
 /// <summary>
 /// SchemaRestrictionMessage, UndefinedCollectionMessage and MethodNotSupportedMessage contain a
 /// {0} placeholder that formatting fills in. The other messages are complete text.
 /// </summary>
 public const string SchemaRestrictionMessage="More restrictions were provided than the requested schema ('{0}') supports.";
 public const string TimeoutMessage="The command could not be executed within the specified timeout.";
 public const string ConnectionOpenMessage="The connection is already open.";
 public const string ClosedConnectionMessage="Cannot execute a command on a closed connection.";
 public const string NoConnectionMessage="You must specify a connection object before executing the command.";
 public const string ClosedReaderMessage="Cannot read a closed data reader.";
 public const string ReadRequiredMessage="Cannot access values on result set without calling Read() at least once.";
 public const string EndOfResultMessage="Cannot read past the last record in the result set.";
 public const string NullValueMessage="This method or property cannot be called on Null values.";
 public const string OfflineMessage="The specified command cannot be executed when offline.";
 public const string EmptyMessage="";		
 public const string TestConnectionMessage="A connection must be opened before it can be tested.";
 public const string NextResultClosedMessage="Invalid attempt to call NextResult when reader is closed.";
 public const string UndefinedCollectionMessage="The requested collection ({0}) is not defined.";
 public const string BytesTypeNotSupportedMessage="The provider does not support bytes type now.";
 public const string InvalidParametersMessage="Invalid parameters.";	
 public const string MethodNotSupportedMessage="The method '{0}' is not supported.";
 /// <summary>
 /// Catalog whose P table is keyed by message text and filled by the constructor.
 /// </summary>
 private CND.MessageCatalog constMap=new CND.MessageCatalog();
 public ApiExceptionFactory() {
  System.Object map=null;
  constMap.P=map as TypedHashtable<String, String>;
  map=new TypedHashtable<String, String>();
  constMap.P=map as TypedHashtable<String, String>;
  // Every registered message maps to "TBD". MethodNotSupportedMessage is never registered, so a
  // lookup for it finds nothing.
  constMap.P.Put(SchemaRestrictionMessage,"TBD");
  constMap.P.Put(TimeoutMessage,"TBD");
  constMap.P.Put(ConnectionOpenMessage,"TBD");
  constMap.P.Put(ClosedConnectionMessage,"TBD");
  constMap.P.Put(NoConnectionMessage,"TBD");
  constMap.P.Put(ClosedReaderMessage,"TBD");
  constMap.P.Put(ReadRequiredMessage,"TBD");
  constMap.P.Put(EndOfResultMessage,"TBD");
  constMap.P.Put(NullValueMessage,"TBD");
  constMap.P.Put(OfflineMessage,"TBD");
  constMap.P.Put(EmptyMessage,"TBD");
  constMap.P.Put(TestConnectionMessage,"TBD");
  constMap.P.Put(NextResultClosedMessage,"TBD");
  constMap.P.Put(UndefinedCollectionMessage,"TBD");
  constMap.P.Put(BytesTypeNotSupportedMessage,"TBD");
  constMap.P.Put(InvalidParametersMessage,"TBD");
 }
 /// <summary>
 /// UnknownServerErrorCode and any code without a case both give an empty string, for example 400
 /// or 999.
 /// </summary>
 private static string getLocalizedString(int id) {
 Object val=null;
  switch(id) {
   case TimeoutErrorCode: val=TimeoutMessage; break;
   case ConnectionOpenErrorCode: val=ConnectionOpenMessage; break;
   case ClosedConnectionErrorCode: val=ClosedConnectionMessage; break;
   case NoConnectionErrorCode: val=NoConnectionMessage; break;
   case ClosedReaderErrorCode: val=ClosedReaderMessage; break;
   case ReadRequiredErrorCode: val=ReadRequiredMessage; break;
   case EndOfResultErrorCode: val=EndOfResultMessage; break;
   case NullValueErrorCode: val=NullValueMessage; break;
   case OfflineErrorCode: val=OfflineMessage; break;
   case UnknownServerErrorCode: val=EmptyMessage; break;
   default: val=""; break;
  }
  return val as String;
 } 

 /// <summary>
 /// Wraps any exception under code 500 and keeps the original as the inner exception, so the
 /// message reads "[500] " followed by the original message.
 /// </summary>
 public static Exception WrapException(Exception e) {
  return new APIServerException(UnknownServerErrorCode, e.Message, e);
 }
 /// <summary>
 /// Returns value unchanged unless MelmeTro.unauth_rst.StringsEqual matches key against
 /// LocalizationContext.FallbackLanguage. In that case a string entry in the catalog replaces
 /// value: TimeoutMessage becomes "TBD", while unregistered text comes back as itself.
 /// </summary>
 public String GetLocalizedString(String key,String value) {
   String val=value;
   if (MelmeTro.unauth_rst.StringsEqual<String, String>(key, LocalizationContext.FallbackLanguage, 777, 884)) {
     Object obj=constMap.P.Get2(value);
     if (obj as String !=null)
       val=obj as String;
   } 

  return val;
 } 
 /// <summary>
 /// Created once at type initialization, and FormatMessage always passes this same instance.
 /// </summary>
 private static ApiExceptionFactory sInstance=new ApiExceptionFactory();
 public static String FormatMessage(String msgStr, params Object[] parameters) {
  return LocalizationContext.GetLocalizedMessage(sInstance, msgStr, parameters);
 }
 public static DbException CreateDbException(int errorCode, String msgOrDetail, params Object[] innerExceptions) {
  String msg;
  // For example, code 101 with detail "x" gives "The command could not be executed within the
  // specified timeout.--x". APIServerException then prefixes it with "[101] ".
  msg=getLocalizedString(errorCode)+"--"+msgOrDetail;
  // Only the first extra argument is used, and only if it is an Exception. An empty array or a
  // non-exception argument gives no inner exception.
  Exception ex=innerExceptions != null && innerExceptions.Length > 0 ? innerExceptions[0] as Exception : null;
  // APIServerException derives from DbException, so this cast does not yield null.
  return CreateApiException(errorCode, msg, ex) as DbException;
 }
 public static APIServerException CreateFromCode(int errorCode) {
  // For example, 201 gives "[201] Cannot execute a command on a closed connection."
  return CreateApiException(errorCode, getLocalizedString(errorCode), null);
 }
 public static APIServerException CreateFromMessage(int errorCode, String msgOrDetail) {
  // Uses the caller's text verbatim, without the code's standard message.
  return CreateApiException(errorCode, msgOrDetail, null);
 } 
 public static APIServerException CreateApiException(int errorCode, String message, Exception innerException) {
  return new APIServerException(errorCode, message, innerException);
 }
}
}
