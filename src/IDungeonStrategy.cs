/*
 * Dungeon strategy contract: set up with chess pieces, parameters and skip rate, then checks a
 * chessman and plays it as a coroutine.
 */
using System.Collections;
using System.Collections.Generic;

public interface IDungeonStrategy
{
	void init(string[] chesspieces, Dictionary<string, string> param, float skipRate);
	bool checkCurrentChessman(GamePlayManager gm, DCPlayer player, Chessman targetChessman);
	bool skipStrategy();
	IEnumerator playChessman(GamePlayManager gm, DCPlayer player, Chessman targetChessman);
}
