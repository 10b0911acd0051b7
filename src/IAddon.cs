
/// <summary>
/// Contract for addons added to a container or chessman, reporting priority, battle title and
/// description, icon, owner chessman and dispellability.
/// </summary>
public interface IAddon 
{
	void  onAddToContainer(IComponentContainer componentContainer , object data , IAddonSender sender);
	void  onAddToChessman(Chessman chessman , object data , IAddonSender sender);
	
	int getAddonPriority();
	string getBattleTitle();
	string getBattleDescription();
	string getAddonIconName();
	Chessman getChessman();
	bool canBeDispelled();
}
