/// <summary>
/// The save files' format: every byte shifted by a fixed amount, wrapping.
/// </summary>
public class CTEncrypt
{
    /// <summary>
    /// Both directions use this one constant, and byte arithmetic wraps modulo 256, so subtracting
    /// it restores exactly what adding it changed.
    /// </summary>
    private const byte SHIFT = 0x5A;

    private static CTEncrypt m_Instance = null;
    public static CTEncrypt Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new CTEncrypt();
            }
            return m_Instance;
        }
    }

    /// <summary>
    /// The first len bytes are changed in place in the caller's array.
    /// </summary>
    public void Code_ShiftByte(ref byte[] buf, int len)
    {
        for (int i = 0; i < len; i++)
        {
            buf[i] = (byte)(buf[i] + SHIFT);
        }
    }

    /// <summary>
    /// Only the bytes from offset up to offset + len - 1 are restored, so a buffer coded by
    /// Code_ShiftByte from index 0 needs offset 0 here.
    /// </summary>
    public void Decode_ShiftByte(ref byte[] buf, int offset, int len)
    {
        for (int i = offset; i < offset + len; i++)
        {
            buf[i] = (byte)(buf[i] - SHIFT);
        }
    }
}
