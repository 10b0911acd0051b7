/*
 * Wraps an AES cipher whose key and IV both come from MD5 hashes of UTF-8 strings, and encrypts or
 * decrypts whole byte arrays in memory. The constructor must run first, because encrypt and
 * decrypt build their transforms from the key and IV it stores. Each call pushes the bytes through
 * a CryptoStream in write mode into a MemoryStream and returns what was collected.
 */
using System.IO;
using System.Text;
using System.Security.Cryptography;

public class CryptoAES
{
    private RijndaelManaged aesAlgorithm;

    public CryptoAES(string k, string iv)
    {
        // MD5 always yields 16 bytes, so both strings become a 128-bit key and a 16-byte IV that
        // matches the 128-bit block size, whatever the strings' length.
        byte[] key = encodeMd5(Encoding.UTF8.GetBytes(k));
        byte[] initVector = encodeMd5(Encoding.UTF8.GetBytes(iv));

        aesAlgorithm = new RijndaelManaged();
        aesAlgorithm.Key = key;
        aesAlgorithm.IV = initVector;
    }

    /// <summary>
    /// 文字列をAESで暗号化
    /// </summary>
    /// <param name="plainText">
    /// 暗号化する文字列
    /// </param>
    /// <returns>
    /// AESで暗号化した文字列
    /// </returns>
    public byte[] encrypt(byte[] plainText)
    {
        byte[] cypherText = null;
        //AESの暗号化のインスタンスを作成
        ICryptoTransform encryptor = aesAlgorithm.CreateEncryptor(aesAlgorithm.Key, aesAlgorithm.IV);
        MemoryStream mStream = new MemoryStream();
        CryptoStream ctStream = new CryptoStream(mStream, encryptor, CryptoStreamMode.Write);
        BinaryWriter swEncrypt = new BinaryWriter(ctStream, Encoding.UTF8);
        for (int i = 0; i < plainText.Length; i++)
        {
            swEncrypt.Write(plainText[i]);
        }
        // Closing the writer closes the CryptoStream, which flushes the final padded block;
        // reading mStream before this would miss that block. With the default PKCS7 padding, 5
        // input bytes give 16 output bytes and 16 give 32.
        swEncrypt.Close();
        ctStream.Close();
        // MemoryStream.ToArray still returns the data after the stream is closed, so this works
        // even though the chained closes have already closed mStream.
        cypherText = mStream.ToArray();
        mStream.Close();
        return cypherText;
    }

    /// <summary>
    /// 暗号化した文字列を復号
    /// </summary>
    /// <param name="cypherText">
    /// 暗号化された文字列
    /// </param>
    /// <returns>
    /// 復号した文字列
    /// </returns>
    public byte[] decrypt(byte[] cypherText)
    {
		byte[] plainText = null;

        //AESの復号化のインスタンスを作成
        ICryptoTransform decryptor = aesAlgorithm.CreateDecryptor(
                                    aesAlgorithm.Key, aesAlgorithm.IV);
        MemoryStream mStream = new MemoryStream();
        CryptoStream ctStream = new CryptoStream(mStream, decryptor, CryptoStreamMode.Write);
        BinaryWriter swEncrypt = new BinaryWriter(ctStream, Encoding.UTF8);
        for (int i = 0; i < cypherText.Length; i++)
        {
            swEncrypt.Write(cypherText[i]);
        }
        swEncrypt.Close();
        // Padding is checked and stripped when the final block is flushed here, so input made with
        // a different key or IV usually throws a CryptographicException at this point instead of
        // returning bytes.
        ctStream.Close();
        plainText = mStream.ToArray();
        mStream.Close();
		
        return plainText;
    }

    /// <summary>
    /// byte型配列（元データ）からMD5アルゴリズムで
    /// ハッシュ化されたbyte型配列を生成する
    /// </summary>
    /// <param name="inputBytes">
    /// ハッシュ化する元のbyte型配列
    /// </param>
    /// <returns>
    /// ハッシュ化されたbyte型配列
    /// </returns>
    private byte[] encodeMd5(byte[] inputBytes)
    {
        //戻り値
        byte[] outputBytes = null;
        //MD5のインスタンスを作成
        MD5 algorithm = MD5.Create();
        outputBytes = algorithm.ComputeHash(inputBytes);
        return outputBytes;
    }
}
