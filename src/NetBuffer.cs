/// <summary>
/// Pairs an int count with a byte array sized by NetworkDef.ms_nBufferSize.
/// </summary>
public class NetBuffer
{
	public int m_nBytes;
	public byte[] m_bytes = new byte[NetworkDef.ms_nBufferSize];
}
