/// <summary>
/// The light shown where the hero takes a chest.
/// </summary>
public class ChestLight : DCBase {
}
