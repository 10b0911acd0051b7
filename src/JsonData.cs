using JsonFx.Json;
using System.Text;

/// <summary>
/// Json data.
/// </summary>
public class JsonData<T>
{
	/// <summary>
	/// Convert from json.
	/// </summary>
	public static T convertFromJson (string json)
	{
		// The vector converter lets Unity vector fields round-trip through JSON; reading and
		// writing must register the same converters.
		JsonReaderSettings settings = new JsonReaderSettings ();
		settings.AddTypeConverter (new VectorConverter ());
		
		JsonReader reader = new JsonReader (json, settings);
		return reader.Deserialize<T> ();
	}

	/// <summary>
	/// To the json.
	/// </summary>
	public string toJson ()
	{
		JsonWriterSettings settings = new JsonWriterSettings ();
		settings.AddTypeConverter (new VectorConverter ());
		
		StringBuilder sb = new StringBuilder ();
		JsonWriter writer = new JsonWriter (sb, settings);
		// Serializes the runtime object, so fields of the derived type are included.
		writer.Write (this);
		
		return sb.ToString ();
	}
}
