using System.IO;

/// <summary>
/// Writes an asset file at path, replacing one there, as BinaryWriter does.
/// </summary>
public class DCWriter : BinaryWriter
{
	public DCWriter(string path) : base(File.Create(path)) { }
}
