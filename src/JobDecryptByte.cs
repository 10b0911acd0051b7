/*
 * A ThreadJob that decrypts input into output with a CryptoAES built from the aeskey and aesIv
 * strings; input must be set before the job runs.
 */
using System.Security.Cryptography;

public class JobDecryptByte : ThreadJob
{
    public byte[] input;
    public byte[] output;
    public string aeskey = "AES_KEY_PLACEHOLDER";
    public string aesIv = "AES_IV_PLACEHOLDER";

    protected override void ThreadFunction()
    {
        CryptoAES aes = new CryptoAES(aeskey, aesIv);
        this.output = aes.decrypt(this.input);
    }
}
