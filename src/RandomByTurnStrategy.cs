/*
 * Plays a random move for any chessman, but only on the turns listed in the "turns" parameter.
 * init parses that list. checkCurrentChessman returns true only when the current turn number is in
 * it, and playChessman is inherited from RandomStrategy.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class RandomByTurnStrategy : RandomStrategy
{
	private List<int> applyTurns = new List<int>();

	public RandomByTurnStrategy()
	{
	}

	public override void init(string[] chesspieces, Dictionary<string, string> param, float skipRate)
	{
		base.init(chesspieces, param, skipRate);

		if (param != null && param.ContainsKey("turns") && string.IsNullOrEmpty(param["turns"]) == false)
		{
			string[] sep = { "," };
			// Empty entries are dropped and entries that fail Int32.TryParse are skipped, so
			// "1,,x,3" gives turns [1,3].
			string[] turns = param["turns"].Split(sep, StringSplitOptions.RemoveEmptyEntries);
			if (turns != null)
			{
				int i;
				for (int n = 0; n < turns.Length; ++n)
				{
					if (Int32.TryParse(turns[n], out i))
					{
						this.applyTurns.Add(i);
					}
				}
			}
		}
	}

	public override bool checkCurrentChessman(GamePlayManager gm, DCPlayer player, Chessman targetChessman)
	{
		// The chesspieces argument plays no part in this check; only the turn number decides.
		if (applyTurns.Contains(gm.currentTurnNumber) == true)
		{
			return true;
		}
		return false;
	}
}
