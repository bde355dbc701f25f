/// <summary>
/// Holds only the name of a native library, "orca".
/// </summary>
public class ORCA
{
	const string libName = ("orca");
}
