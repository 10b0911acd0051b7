/// <summary>
/// Whatever gives an addon to a chessman: a chessman, an enchantment or an aura. Receivers cast it back.
/// </summary>
public interface IAddonSender
{
}
