/*
 * A ThreadJob that reads a whole file and reports its bytes, its length and a Base64-encoded MD5
 * hash. A missing file leaves all outputs at their defaults: null, 0 and null.
 */
using UnityEngine;
using System.IO;
using System.Security.Cryptography;
using System;

public class JobReadByteAndHash : ThreadJob
{
    public string inputPath;
    public byte[] outputByte;
    public int outputSize;
    public string outputHash;

    protected override void ThreadFunction()
    {
        if( !File.Exists(inputPath) )
        {
            return;
        }

        // バイトの取得
        this.outputByte = File.ReadAllBytes(inputPath);

        // サイズ
        if ( null != outputByte )
        {
            this.outputSize = outputByte.Length;

            // ハッシュの生成
            MD5 algorism = MD5.Create();
            // The 16-byte MD5 digest always encodes to a 24-character Base64 string.
            this.outputHash = Convert.ToBase64String( algorism.ComputeHash(outputByte) );
            algorism.Clear();
        }
    }
}
