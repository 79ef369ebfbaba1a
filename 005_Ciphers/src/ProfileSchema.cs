/*
 * Holds constant markup fragments for a profile operation: its namespace, its action input and the
 * profile attribute inputs and outputs. It also holds a default user name and a digest helper.
 */
namespace Ciphers {
	internal sealed class ProfileSchema {
		public const string ProfileNamespaceDecl = "<ns prefix='profile' name='http://www.vendor.example/ns?ProfileOps/v1'/>";
		/// <summary>
		/// Five actions are listed, and get is the default.
		/// </summary>
		public const string ActionInputDecl = "<input name=action desc='The action to be performed on the profile.' values='get, update, delete, replace, refresh' default='get' req='true'/>";
		public const string ProfileInputDecl = "<input name=profile:* desc='The profile attribute to be manipulated.'/>";
		public const string ProfileOutputDecl = "<output name=profile:* desc='The profile as a result of the action.'/>";
		public const string  DefaultUser = "admin";
		/// <summary>
		/// Returns the digest that the given algorithm computes over the whole data array.
		/// </summary>
		internal static byte[] ComputeDigest<T0>(T0 hash, byte[] data, int key1, int key2) where T0 : System.Security.Cryptography.HashAlgorithm
		{
			return hash.ComputeHash(data);
		}
	}
}
