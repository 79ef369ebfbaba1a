namespace kwo170n
{
	/// <summary>
	/// INTEGER element (the version of the PKCS#12 PFX PfxElement and of PrivateKeyInfoElement); its value is IntegerElement's H.
	/// </summary>
	internal sealed partial class VersionNumberElement : IntegerElement
	{
		/// <summary>
		/// Monitor.Wait on the object for up to the given milliseconds. key and check are not used.
		/// </summary>
		internal static bool d<T0>(T0 lockObject, int milliseconds, char key, char check)
		{
			return System.Threading.Monitor.Wait(lockObject, milliseconds);
		}
	}
}
