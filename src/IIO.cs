/// <summary>
/// Persistent storage contract: removes folders and files, reads and writes JSON data constrained
/// to JsonData&lt;T&gt;, strings and bytes through a DCIo, optionally decoding or encoding bytes or
/// returning a hash, and encrypts or decrypts strings and byte arrays.
/// </summary>
public interface IIO
{
	void removeFolder(string folder);
	
	void removePersistentData(DCIo io, string filepath);
	
	T readPersistentData<T>(DCIo io, string filepath) where T : JsonData<T>;
	string readPersistentString(DCIo io, string filepath);
	
	void writePersistentData<T>(DCIo io, string filepath, JsonData<T> data);
	void writePersistentString(DCIo io, string filepath, string message);
	
	byte[] readByte(DCIo io, string filepath, bool decode);
	byte[] readByte(DCIo io, string filepath, bool decode, out string hashString);
	string getHashBase64(byte[] bytes);
	
	bool writeByte(DCIo io, string filepath, byte[] bytes, bool encode);
	
	
	string toPrivacy(string path);
	string encrypt(string message);
	string decrypt(string secret);
	
	byte[] encrypt(byte[] bytes);
	byte[] decrypt(byte[] bytes);
}
