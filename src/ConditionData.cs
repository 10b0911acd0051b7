/*
 * JSON record for a named condition with its string parameters.
 */
using System.Collections.Generic;

public class ConditionData : JsonData<ConditionData> {
	public string	name;
	public Dictionary<string, string> param;
}
