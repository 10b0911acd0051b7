using UnityEngine;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using Quaritix;

public class DCIo
{
    #region Getter/Setter

    private static DCIo mInstance = null;

    public static DCIo instance { get { if (mInstance == null) mInstance = new DCIo(); return mInstance; } }

    #endregion

    // implement wrapper
    IIO implement;

    // constructor
    public DCIo()
    {
        // create instance according to platform
#if UNITY_EDITOR
        implement = new ImpIOAndroid();
#elif UNITY_ANDROID
        implement = new ImpIOAndroid();
#elif UNITY_IOS
        implement = new ImpIOIOS();
#else
        // unknown platform, use ImpIOWeb as default
        implement = new ImpIOWeb();
#endif
    }


    #region Read & Write

    public void removeFolder( string folder )
    {
        implement.removeFolder( folder );
    }


    public void removePersistentData( string filepath )
    {
        implement.removePersistentData( this, filepath );
    }


    public T readPersistentData<T>( string filepath ) where T : JsonData<T>
    {
        return implement.readPersistentData<T>( this, filepath );
    }


    public string readPersistentString( string filepath )
    {
        return implement.readPersistentString( this, filepath );
    }


    public void writePersistentData<T>( string filepath, JsonData<T> data )
    {
        if(data != null)
            implement.writePersistentData( this, filepath, data );
    }


    public void writePersistentString( string filepath, string message )
    {
        if (message != null)
            implement.writePersistentString( this, filepath, message);
    }


    public byte[] readByte( string filepath, bool decode )
    {
        return implement.readByte( this, filepath, decode );
    }


    public byte[] readByte( string filepath, bool decode, out string hashString )
    {
        return implement.readByte( this, filepath, decode, out hashString );
    }


    public string getHashBase64( byte[] bytes )
    {
        return implement.getHashBase64( bytes );
    }


    public bool writeByte( string filepath, byte[] bytes, bool encode )
    {
        return implement.writeByte( this, filepath, bytes, encode );
    }


    /// <summary>
    /// Writes a downloaded file as it is, at filepath under the data folder; says whether it
    /// could.
    /// </summary>
    public bool writePersistentData( string filepath, byte[] bytes )
    {
        return implement.writeByte( this, filepath, bytes, false );
    }


    /// <summary>
    /// Reads a downloaded file that is not an asset bundle: GZip data, decompressed. Null when the
    /// bytes are not GZip data.
    /// </summary>
    public DCReader getInnerCompressedAsset( byte[] bytes )
    {
        MemoryStream output = new MemoryStream();
        try
        {
            using( GZipStream gzip = new GZipStream( new MemoryStream( bytes ), CompressionMode.Decompress ) )
            {
                gzip.CopyTo( output );
            }
        }
        catch( InvalidDataException )
        {
            return null;
        }
        output.Position = 0;
        return new DCReader( output );
    }


    public string toPrivacy( string key )
    {
        return implement.toPrivacy( key );
    }


    public string encrypt( string message )
    {
        return implement.encrypt( message );
    }


    public string decrypt( string secret )
    {
        return implement.decrypt( secret );
    }
    

    public byte[] encrypt( byte[] bytes )
    {
        return implement.encrypt( bytes );
    }
    

    public byte[] decrypt( byte[] bytes )
    {
        return implement.decrypt( bytes );
    }

    
    ~DCIo()
    {
        implement = null;
    }


    #endregion
}
