/*
 * Holds the parts of a resource location (Host, Source, Prefix and Address) and derives Address
 * from Source and Host. Matches compares a filter case-insensitively with Address, Host and
 * BuildPath's result. Two static helpers forward to Socket.SetSocketOption and File.GetAttributes.
 */
using System; 
using System.Net.Sockets; 
using System.IO;

namespace Ciphers {
internal sealed partial class ResourcePath
{
	public string Host;

	public string Source;

	public string Prefix;

	public string Address;

	private string label;

	public ResourcePath()
	{
		Host = "";
		Source = "";
		Prefix = "";
		Address = "";
	}

	public ResourcePath(string url)
	{
		Host = url;
		Source = "";
		Prefix = "";
		Address = url;
	}

	/// <summary>
	/// SetSource derives Address from Host, so Host is assigned before the call.
	/// </summary>
	public ResourcePath(string url, string filename, string prefix)
	{
		Host = filename;
		Prefix = prefix;
		SetSource(url);
	}

	/// <summary>
	/// Unlike the three-argument form, Address is taken as given rather than derived.
	/// </summary>
	public ResourcePath(string url, string filename, string prefix, string remoteurl)
	{
		Host = filename;
		Source = url;
		Prefix = prefix;
		Address = remoteurl;
	}

	public ResourcePath(ResourcePath info)
	{
		Host = info.Host;
		Source = info.Source;
		Prefix = info.Prefix;
		Address = info.Address;
	}

	public string BuildPath()
	{
		string text = Host;
		if (AtomFeedWriter3.GetStringLength(Prefix, '\u03c3', 959) > 0 && !TransformHost.h(Prefix, "/", 198, 161))
		{
			text = MelmeTro.BeldeVio.ListFeeds.ConcatStrings("/", text, 791, 876);
		}
		return Prefix + text;
	}

	public void SetSource(string url)
	{
		Source = url;
		if (AtomFeedWriter3.GetStringLength(Source, '\u02b4', 712) > 0)
		{
			Address = Pbkdf2.JoinStrings(Source, ":", Host, 'Ĺ', 'ı');
		}
		else
		{
			Address = Host;
		}
	}

	public void SetHost(string filename)
	{
		Host = filename;
		// Re-running SetSource with the current Source recomputes Address from the new Host.
		SetSource(Source);
	}

	public bool Matches(string filter)
	{
		// This returns true as soon as Address or Host matches, so BuildPath is only built when
		// both fail.
		if (!ByteConverter.EqualsIgnoreCase(Address, filter) && !ByteConverter.EqualsIgnoreCase(Host, filter))
		{
			return ByteConverter.EqualsIgnoreCase(filter, BuildPath());
		}
		return true;
	}

	internal static void ApplySocketOption<T0, T1>(T0 socket, global::System.Net.Sockets.SocketOptionLevel level, global::System.Net.Sockets.SocketOptionName name, T1 value, short seed, short key) where T0 : global::System.Net.Sockets.Socket
	{
		// The value is boxed to object for the SetSocketOption overload that takes an object.
		socket.SetSocketOption(level, name, (object)value);
	}



	internal static FileAttributes GetFileAttributesOf<T0>(T0 path, int seed, short key) where T0 : class
	{
		// If path is not a string, the as-cast yields null.
		return File.GetAttributes(path as string);
	}
}
}
