/*
 * In a fresh instance the version is -1 and the dictionary is empty, not null.
 */
using System.Collections.Generic;

// バージョン情報付きの辞書。
public class StringVersionData
{
    public int version;
    public Dictionary<string, string> dictionary;

    public StringVersionData()
    {
        this.version = -1;
        this.dictionary = new Dictionary<string, string>();
    }
}
