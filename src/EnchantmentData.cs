/// <summary>
/// Enchantment definition: id, name, sprite, a replace method, and the same component and condition
/// record types that chessmen use.
/// </summary>
public class EnchantmentData : JsonData<EnchantmentData> {
	public string id;
	public string name;
	public string spriteName;
	public Enchantment.ReplaceMethod replaceMethod;
	public ChessmanComponentData[] components;
	public ConditionData[] conditions;
}
