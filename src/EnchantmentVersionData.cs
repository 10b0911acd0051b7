/*
 * Versioned JSON table that maps string keys to EnchantmentData records.
 */
using System.Collections.Generic;

public class EnchantmentVersionData : JsonData<EnchantmentVersionData> {
	public int	version;
	public Dictionary<string,EnchantmentData>	dictionary;
}
