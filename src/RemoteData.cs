/*
 * Envelope for a server reply: result key-value pairs, an error message, and a Responce status
 * that is either OK or one of several failure kinds.
 */
using UnityEngine;
using System.Collections.Generic;

public class RemoteData : JsonData<RemoteData>
{
    public enum Responce
    {
        OK,
        NetworkError,
        ServerError,
        ParsingError,
    }

    public Dictionary<string, string> result;
    public string error;

    public Responce responce;
}
