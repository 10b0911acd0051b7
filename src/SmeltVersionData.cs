/// <summary>
/// Versioned list of special smelt recipes; version stays -1 until a value is assigned.
/// </summary>
public class SmeltVersionData
{
    public int version;
    public SpecialSmeltData[] result;

    public SmeltVersionData()
    {
        this.version = -1;
    }
}
