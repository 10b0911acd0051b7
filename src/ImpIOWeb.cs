/*
 * Implements IIO on PlayerPrefs rather than files. Each logical path becomes a PlayerPrefs key
 * through toPrivacy. JSON and text values are encrypted by CryptoAES and stored as Base64 strings.
 * Every write or delete is followed by PlayerPrefs.Save so the change is stored at once.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using Quaritix;

public class ImpIOWeb : IIO
{
    CryptoAES crypto;
    
    /// <summary>
    /// Key and IV go to CryptoAES as written, with no substring taken.
    /// </summary>
    string aeskey = "YOUR_AES_KEY_PLACEHOLDER_0000000";
    string aesIv = "YOUR_AES_IV_PLACEHOLDER_00000000";
    
    public ImpIOWeb()
    {
        crypto = new CryptoAES( aeskey, aesIv );
    }
    
    
    // support
    #region
    
    public void removeFolder( string folder )
    {
        Debug.LogError( "NEED implement Web IO" );
    }
    
    /// <summary>
    /// Deletes the value under the hashed key and saves at once.
    /// </summary>
    public void removePersistentData( DCIo io, string filepath )
    {
        string key = toPrivacy( filepath );
        PlayerPrefs.DeleteKey( key );
        PlayerPrefs.Save();
    }
    
    
    /// <summary>
    /// Returns null for a missing key. Decrypt and parse failures are logged and also return null.
    /// </summary>
    public T readPersistentData<T>( DCIo io, string filepath ) where T : JsonData<T>
    {
        string key = toPrivacy( filepath );
        
        if( PlayerPrefs.HasKey( key ) )
        {
            // load file as byte data
            string enc = PlayerPrefs.GetString( key );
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
            return null;
        }
    }
    
    
    /// <summary>
    /// Returns the decrypted text, or null when the key is missing or decrypting fails.
    /// </summary>
    public string readPersistentString( DCIo io, string filepath )
    {
        string key = toPrivacy( filepath );
        if( PlayerPrefs.HasKey( key ) )
        {
            // load file as byte data
            string enc = PlayerPrefs.GetString( key );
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
    /// Serialises with toJson, stores the encrypted Base64 text under the hashed key, replacing any
    /// old value, then saves.
    /// </summary>
    public void writePersistentData<T>( DCIo io, string filepath, JsonData<T> data )
    {
        string key = toPrivacy( filepath );
        // get json data string
        string json = data.toJson();
        
        PlayerPrefs.SetString( key, encrypt( json ) );
        PlayerPrefs.Save();
    }
    
    
    /// <summary>
    /// Stores the encrypted message under the hashed key and saves.
    /// </summary>
    public void writePersistentString( DCIo io, string filepath, string message )
    {
        string key = toPrivacy( filepath );
        PlayerPrefs.SetString( key, encrypt( message ) );
        PlayerPrefs.Save();
    }
    
    
    public byte[] readByte( DCIo io, string filepath, bool decode )
    {
        Debug.LogError( "NEED implement Web IO" );
        return null;
    }
    
    
    public byte[] readByte( DCIo io, string filepath, bool decode, out string hashString )
    {
        hashString = null;
        Debug.LogError( "NEED implement Web IO" );
        return null;
    }
    
    
    public string getHashBase64( byte[] bytes )
    {
        Debug.LogError( "NEED implement Web IO" );
        return null;
    }
    
    
    public bool writeByte( DCIo io, string filepath, byte[] bytes, bool encode )
    {
        Debug.LogError( "NEED implement Web IO" );
        return false;
    }
    
    
    /// <summary>
    /// Gives the hex MD5 text of the path, used as the PlayerPrefs key, so the same path always
    /// reaches the same entry.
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
        // Base64-encodes the encrypted UTF-8 bytes, since PlayerPrefs stores strings.
        byte[] enc = crypto.encrypt( Encoding.UTF8.GetBytes( message ) );
        // encode with base64
        string s_password = System.Convert.ToBase64String(enc);
        
        return s_password;
    }
    
    
    /// <summary>
    /// Reverses encrypt. Non-Base64 text makes Convert.FromBase64String throw FormatException,
    /// which the readers catch.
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
    
    
    ~ImpIOWeb()
    {
        crypto = null;
    }
    
    #endregion
}
