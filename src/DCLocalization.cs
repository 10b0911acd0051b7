using System.Collections.Generic;

/// <summary>
/// The game's text by key, in the current language. The strings come from the server
/// (setDownloadDictionary). A key with no string comes back as the key itself, so text that
/// may be a key or already plain (mission names, battle start info) shows either way.
/// </summary>
public class DCLocalization
{
	static DCLocalization _instance;

	public static DCLocalization instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new DCLocalization();
				// Until this run's check, the strings kept from the last one show.
				_instance.setDownloadDictionary(DownloadPostman.instance.getKeptStringDictionary());
			}
			return _instance;
		}
	}

	public string currentLanguage = "zhTW";

	Dictionary<string, string> _dictionary = new Dictionary<string, string>();

	public string Get(string key)
	{
		return Get(key, true);
	}

	/// <summary>
	/// With keyIfMissing false, a key with no string comes back empty.
	/// </summary>
	public string Get(string key, bool keyIfMissing)
	{
		string text;
		if (key != null && _dictionary.TryGetValue(key, out text))
		{
			return text;
		}
		return keyIfMissing ? key : string.Empty;
	}

	/// <summary>
	/// The strings downloaded from the server replace those held so far.
	/// </summary>
	public void setDownloadDictionary(Dictionary<string, string> dictionary)
	{
		if (dictionary != null)
		{
			_dictionary = new Dictionary<string, string>(dictionary);
		}
	}
}
