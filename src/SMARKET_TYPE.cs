/// <summary>
/// Market kinds with fixed values 0 to 2: normal, guild and fief.
/// </summary>
public enum SMARKET_TYPE
{
	SMARKET_NORMAL = 0,
	SMARKET_GUILD = 1,
	SMARKET_FIEF = 2
}
