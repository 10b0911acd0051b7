/*
 * Implements IIO on the file system under Application.persistentDataPath. Named records are stored
 * as encrypted Base64 text in files named by the hex MD5 of the logical path, so readers and
 * writers must use the same path string. Byte files keep their given relative path and are
 * encrypted only on request. Everything goes through one CryptoAES instance built in the
 * constructor.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using Quaritix;

public class ImpIOAndroid : IIO
{
    // crypto library
    CryptoAES crypto;
    
    /// <summary>
    /// Key and IV are each taken as 32 characters from longer strings. Anything written before can
    /// only be read back with the same key and IV.
    /// </summary>
    public ImpIOAndroid()
    {
        string keyTail = "00XXXXXXXXXXXXXXXXXX";
        string keyHead = "XXXXXXXXXXXXXXYOUR_AES";
        string keyMiddle = "_KEY_PLACEHOLDER_00000";

        string key = keyHead + keyMiddle + keyTail;
        key = key.Substring( 14, 32);

        string iv = "XXXXXXXXXXXXXXYOUR_AES_IV_PLACEHOLDER_00000000XXXXXXXXXXXXXXXXXX";
        iv = iv.Substring( 14, 32);

        crypto = new CryptoAES( key, iv );
    }

    
    // support
    #region

    public void removeFolder( string folder )
    {
        // Deletes the folder under persistentDataPath with everything inside it; a missing folder
        // is skipped.
        folder = Path.Combine(Application.persistentDataPath, folder);
        
        if( Directory.Exists( folder ) )
        {
            Directory.Delete( folder, true );
        }
    }
    
    
    
    /// <summary>
    /// Deletes the file named by the hashed path. File.Delete does not throw when that file is
    /// absent.
    /// </summary>
    public void removePersistentData( DCIo io, string filepath )
    {
        string fullpath = Path.Combine( Application.persistentDataPath, toPrivacy( filepath ) );
        // remove file
        File.Delete( fullpath );
    }
    
    
    /// <summary>
    /// Reverses writePersistentData: Base64-decode, decrypt, then parse the JSON. A missing file
    /// gives null. Decrypt and parse failures are logged and also give null, so a corrupt record
    /// looks the same as a missing one.
    /// </summary>
    public T readPersistentData<T>( DCIo io, string filepath ) where T : JsonData<T>
    {
        string fullpath = Path.Combine( Application.persistentDataPath, toPrivacy( filepath ) );
        
        if( File.Exists( fullpath ) )
        {
            // load file as byte data
            string enc = File.ReadAllText( fullpath );
            // decrypt and covert it from json string
            try
            {
                string dec = decrypt( enc );
                return JsonData<T>.convertFromJson( dec );
            }
            catch( Exception err )
            {
                Debug.LogError( "[DCIo][readPersistentData] Parsing json failed. " + err.Message );
            }
            return null;
        }
        else
        {
            // file not exists
            return null;
        }
    }
    
    
    /// <summary>
    /// Returns the decrypted text, or null when the file is missing or decrypting fails.
    /// </summary>
    public string readPersistentString( DCIo io, string filepath )
    {
        string fullpath = Path.Combine( Application.persistentDataPath, toPrivacy( filepath ) );
        if( File.Exists( fullpath ) == true )
        {
            // load file as byte data
            string enc = File.ReadAllText( fullpath );
            // decrypt
            try
            {
                return decrypt( enc );
            }
            catch( Exception err )
            {
                Debug.LogError( "[DCIo][readPersistentString] Decrypting failed. " + err.Message );
            }
            return null;
        }
        else
        {
            return null;
        }
    }
    
    
    /// <summary>
    /// Serialises with toJson, encrypts to Base64 text and overwrites any existing file. Nothing is
    /// caught, so write errors reach the caller.
    /// </summary>
    public void writePersistentData<T>( DCIo io, string filepath, JsonData<T> data )
    {
        string fullpath = Path.Combine( Application.persistentDataPath, toPrivacy( filepath ) );
        
        // get json data string
        string json = data.toJson();
        // encrypt
        string enc = encrypt( json );
        // write file as byte data
        File.WriteAllText( fullpath, enc );
    }
    
    
    public void writePersistentString( DCIo io, string filepath, string message )
    {
        string fullpath = Path.Combine( Application.persistentDataPath, toPrivacy( filepath ) );
        // encrypt
        string enc = encrypt( message );
        // write file as byte data
        File.WriteAllText( fullpath, enc );
    }
    
    
    /// <summary>
    /// Uses the path as given, not hashed, so it reads the files writeByte writes. Bytes are
    /// decrypted only when decode is true; a missing file gives null.
    /// </summary>
    public byte[] readByte( DCIo io, string filepath, bool decode )
    {
        filepath = Path.Combine( Application.persistentDataPath, filepath );
        
        if( File.Exists( filepath ) )
        {
            byte[] bytes = File.ReadAllBytes( filepath );
            if( bytes != null )
            {
                if( decode == true )
                {
                    bytes = decrypt( bytes );
                }
                return bytes;
            }
            else
            {
                return null;
            }
        }
        else
        {
            return null;
        }
    }
    
    
    /// <summary>
    /// hashString is taken from the bytes as stored on disk, before decryption, so it can be
    /// compared with a hash of the downloaded file. It stays null when the file is missing.
    /// </summary>
    public byte[] readByte( DCIo io, string filepath, bool decode, out string hashString )
    {
        hashString = null;
        filepath = Path.Combine( Application.persistentDataPath, filepath );
        
        if( File.Exists( filepath ) )
        {
            byte[] bytes = File.ReadAllBytes( filepath );
            if( bytes != null )
            {
                hashString = getHashBase64( bytes );
                
                if( decode == true )
                {
                    bytes = decrypt( bytes );
                }
                return bytes;
            }
            else
            {
                return null;
            }
        }
        else
        {
            return null;
        }
    }
    
    
    /// <summary>
    /// The 16-byte MD5 digest becomes a 24-character Base64 string; null input gives null.
    /// </summary>
    public string getHashBase64( byte[] bytes )
    {
        if( bytes == null )
        {
            return null;
        }
        
        MD5 hashAlgorithm = MD5CryptoServiceProvider.Create();
        string hashString = System.Convert.ToBase64String( hashAlgorithm.ComputeHash( bytes ) );
        hashAlgorithm.Clear();
        
        return hashString;
    }
    
    
    /// <summary>
    /// The folder is the text before the last '/', so the combined path must contain one. A missing
    /// folder is created first. With encode set, the bytes are encrypted before writing. A failed
    /// write is logged and returns false, but a failed folder creation throws.
    /// </summary>
    public bool writeByte( DCIo io, string filepath, byte[] bytes, bool encode )
    {
        filepath = Path.Combine( Application.persistentDataPath, filepath );
        string folder = filepath.Substring( 0, filepath.LastIndexOf( '/' ) );
        
        if( Directory.Exists( folder ) == false )
        {
            Directory.CreateDirectory( folder );
        }
        
        if (encode == true)
        {
            bytes = encrypt( bytes);
        }
        
        try
        {
            File.WriteAllBytes( filepath, bytes );
            return true;
        }
        catch( Exception e )
        {
            Debug.LogError( "write file failed. "+ filepath);
            Debug.LogError( e.Message );
            return false;
        }
    }
    
    
    /// <summary>
    /// Turns a logical path into a file name: the hex text of the MD5 of its UTF-8 bytes. The same
    /// path always gives the same name.
    /// </summary>
    public string toPrivacy( string path )
    {
        MD5 hashAlgorithm = MD5CryptoServiceProvider.Create();
        byte[] bytes = hashAlgorithm.ComputeHash( Encoding.UTF8.GetBytes( path ) );
        return DCExtension.ToHex( bytes, false ); 
    }
    #endregion
    
    
    // crypto
    #region
    
    public string encrypt( string message )
    {
        // Base64-encodes the encrypted UTF-8 bytes so the result can be stored as text. decrypt
        // undoes the two steps in reverse order.
        byte[] enc = crypto.encrypt( Encoding.UTF8.GetBytes( message ) );
        // encode with base64
        string s_password = System.Convert.ToBase64String(enc);
        
        return s_password;
    }
    
    
    /// <summary>
    /// Convert.FromBase64String throws FormatException on text that is not Base64. The persistent
    /// readers catch it and return null.
    /// </summary>
    public string decrypt( string secret )
    {
        // dencode with base64
        byte[] bytes = System.Convert.FromBase64String( secret );
        // decrypt
        byte[] dec = crypto.decrypt( bytes );
        
        return Encoding.UTF8.GetString( dec );
    }
    
    
    public byte[] encrypt( byte[] bytes )
    {
        return crypto.encrypt( bytes );
    }
    
    
    public byte[] decrypt( byte[] bytes )
    {
        return crypto.decrypt( bytes );
    }
    
    
    ~ImpIOAndroid()
    {
        crypto = null;
    }
    
    #endregion
}
