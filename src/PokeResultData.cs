/*
 * Groups one player record with one game's data in a single object.
 */
using UnityEngine;

public class PokeResultData
{
    public PlayerData player;
    /// <summary>
    /// Starts null until a game record is assigned.
    /// </summary>
    public PokeGameData pokeGame;
}
