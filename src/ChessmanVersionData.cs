/*
 * Versioned JSON table that maps string keys to ChessmanData records.
 */
using System.Collections.Generic;

public class ChessmanVersionData : JsonData<ChessmanVersionData> {
	public int version;
	public Dictionary<string, ChessmanData>	dictionary;
	
}
