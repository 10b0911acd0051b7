/// <summary>
/// The explosion shown where the dungeon destroys a chest.
/// </summary>
public class ChestExplosion : DCBase {
}
