using System.IO;

/// <summary>
/// Reads the bytes of an asset file, as BinaryReader does.
/// </summary>
public class DCReader : BinaryReader
{
	public DCReader(Stream input) : base(input) { }
}
