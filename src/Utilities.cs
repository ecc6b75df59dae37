/// <summary>
/// Encryption mode codes and the byte keys for the mode and two secrets.
/// </summary>
public enum EncryptionMode
{
    PayloadEncryption = 0,
    DatagramEncryption = 10
}

public static class EncryptionDataParameters
{
    public const byte Mode = 0;
    public const byte Secret1 = 1;
    public const byte Secret2 = 2;
}
