using System.Security.Cryptography;

namespace Mono.Security.Cryptography {
	/// <summary>
	/// Abstract class of the RSA Message Digest Algorithm #4.
	/// </summary>
	public abstract class MD4 : HashAlgorithm {
		/// <summary>
		/// Constructor of MD4.
		/// </summary>
		protected MD4 () 
		{
			// The hash size is in bits, which gives a 16-byte digest.
			HashSizeValue = 128;
		}

		/// <summary>
		/// Create the MD4 Message Digest Algorithm object.
		/// </summary>
		public static new MD4 Create () 
		{
			// Hides HashAlgorithm.Create. The name is ignored, so this always returns MD4Managed.
			return Create ("MD4");
		}

		/// <summary>
		/// Create named MD4 Message Digest Algorithm object.
		/// </summary>
		public static new MD4Managed Create (string hashName) 
		{
			// we always return the default managed implementation
			return new MD4Managed ();
		}
	}
}
