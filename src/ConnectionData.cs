using UnityEngine;

/// <summary>
/// Envelope for a server reply; result holds the payload only when the call succeeded.
/// </summary>
public class ConnectionData<T> {

	public ServerConnection.ErrorCode	errorCode	;		//Error Code by ServerConnection.cs
	public string						code		;		//Server result code
	public string						errorMessage;		//Some exception
	public T							result		;		//Actual data

  //return reflect data T from JSON
  public static ConnectionData<T> json2Data(string json) {
    var settings = new JsonFx.Json.JsonReaderSettings ();
    settings.AddTypeConverter(new VectorConverter());
    var reader = new JsonFx.Json.JsonReader(json, settings);
    var type = typeof(ConnectionData<T>);
    var connectionData = reader.Deserialize(type) as ConnectionData<T>;
    return connectionData;
  }
}
