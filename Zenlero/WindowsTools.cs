/*
 * Returns the display name of the logged-on user through the Windows GetUserNameEx call, using a
 * fixed 1024-character buffer.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace Zenlero
{
	public class WindowsTools
	{
		/// <summary>
		/// CharSet.Auto binds the Unicode entry point on Windows NT based systems, which matches
		/// the StringBuilder marshalling.
		/// </summary>
		[DllImport("secur32.dll", CharSet = CharSet.Auto)]
		internal static extern int GetUserNameEx(ExtendedNameFormat nameFormat, StringBuilder userName, ref int userNameSize);

		internal enum ExtendedNameFormat
		{
			NameUnknown = 0,
			NameFullyQualifiedDN = 1,
			NameSamCompatible = 2,
			NameDisplay = 3,
			NameUniqueId = 6,
			NameCanonical = 7,
			NameUserPrincipal = 8,
			NameCanonicalEx = 9,
			NameServicePrincipal = 10,
			/// <summary>
			/// The numeric values must match the Windows EXTENDED_NAME_FORMAT constants, because
			/// they are passed straight to the native call.
			/// </summary>
			NameDnsDomain = 12
		}

		/// <summary>
		/// Gets the display name (real name) of the currently logged on user.
		/// </summary>
		public static string GetUserDisplayName()
		{
			var contents = new StringBuilder(1024);
			// The size is passed in characters, equal to the builder's capacity, and the call
			// updates it by reference.
			var size = contents.Capacity;
			GetUserNameEx(ExtendedNameFormat.NameDisplay, contents, ref size);
			return contents.ToString();
		}
	}
}
