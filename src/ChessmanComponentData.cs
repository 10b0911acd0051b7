/*
 * JSON record for one chessman component: its type, name and string parameters.
 */
using System;
using System.Collections.Generic;

public class ChessmanComponentData : JsonData<ChessmanComponentData> {
	public ChessmanComponent.Type type;
	public string name;
	public Dictionary<string, string> param;
	
}
