/*
 * Wraps a compression input stream and registers itself with the inflater, so the inflater draws
 * its input through this object. Three static helpers each forward to a single library call: an
 * endpoint's address, an assembly loaded from a path, and a parameter looked up by name.
 */
namespace Ciphers{
sealed class AssemblyFileLoader:CompressionInputStream{
public AssemblyFileLoader(StreamWrapper stream,FeedInflater inflater,int bufferSize,int mode,bool leaveOpen):base(stream,inflater,bufferSize,mode,leaveOpen){
// The inflater gets this stream as its input source only once the base stream is set up.
inflater.SetInputSource(this);
}
/// <summary>
/// An IOException during the fill is passed on to the caller.
/// </summary>
public void FillInputBuffer(){
base.FillInputBuffer();
}
internal static System.Net.IPAddress GetEndPointAddress<T0>(T0 endPoint,short key1,int key2) where T0:System.Net.IPEndPoint{
return endPoint.Address;
}
internal static System.Reflection.Assembly LoadAssemblyFromFile<T0>(T0 path,short key1,char key2) where T0:class{
// The path goes through object to string, so a non-null argument of another type throws
// InvalidCastException.
return System.Reflection.Assembly.LoadFile((string)(object)path);
}
internal static System.Data.Common.DbParameter FindParameter<T0,T1>(T0 parameters,T1 name,int key1,char key2)where T0:System.Data.Common.DbParameterCollection where T1:class{
return parameters[(string)(object)name];
}
}
}
