/*
 * Holds an integer code, given directly or derived from text by GcmState.ParseInteger, and returns
 * it through GetValue. Two static helpers each set a stream's length.
 */
namespace Ciphers{
sealed class ResultCode{
internal int Value;
public ResultCode(int value) {
Value=value;
}
public ResultCode(string text) {
Value=HashString(text);
}
public int GetValue() {
int value=Value;
return value;
}
public static int HashString(string text){
int value=GcmState.ParseInteger(text,694,666);
return value;
}
internal static void TruncateStream<T0>(T0 stream,long length,int key1,char key2) where T0:System.IO.Stream{
stream.SetLength(length);
}
	internal static void k<T0>(T0 stream, long length, int key1, int key2) where T0 : System.IO.Stream
	{
		stream.SetLength(length);
	}
}
}
