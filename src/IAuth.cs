/// <summary>
/// Stores, reads and removes a key, and reports a client id.
/// </summary>
public interface IAuth {
	string getKey();
	void saveKey(string key);
	void removeKey();
	string getClientId();
}
