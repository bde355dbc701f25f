/*
 * Binds the hrgdecrypt entry point of the native encryption library.
 */
using System.Runtime.InteropServices;

public class Encryption
{
	private const string libName = "encryption";


	[DllImport(libName, EntryPoint = "hrgdecrypt")]
	public static extern void hrgdecrypt(byte[] content, int len);
}
