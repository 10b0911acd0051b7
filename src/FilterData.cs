/*
 * Orders collections for list screens (owned chess pieces, smelt entries, special smelt entries,
 * friends and companions) and stores the sort mode chosen on each screen. Each mode is an enum,
 * and its member order is shared by three things: the localized label arrays, the int kept in
 * PlayerPrefs under a key the caller supplies, and the switch that picks a comparator. The read,
 * label, sort and write methods are separate statics, and those enum values are all that link
 * them. The chess comparators look up each piece's definition through ResourceLoader.instance and
 * end in compareChess, so pieces that tie on the main key still get a fixed order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FilterData : JsonData<FilterData>
{
	/// <summary>
	/// Member order matters for this and the following enums. Each value is stored as its int index
	/// and matches the position of its label in the matching names array, so inserting or
	/// reordering members changes what saved preferences and labels mean.
	/// </summary>
	public enum ChessSorting
	{
		CreateTimeDesc,
		RarityDesc,
		Rarity,
		CombatType,
		SummonCondition
	}

	public enum SmeltSorting
	{
		QualityDesc,
		Quality,
		RarityDesc,
		Rarity
	}

	public enum SpecialSmeltSorting
	{
		RarityDesc,
		Rarity
	}

	public enum FriendSorting
	{
		Rank,
		LoginDate
	}

	public enum CompanionSorting
	{
		Friend,
		Stranger
	}

	/// <summary>
	/// Label caches, one per enum. Each stays null until its getter first runs, then holds the
	/// strings localized by that call.
	/// </summary>
	private static string[] _chessmanSortingNames = null;
	private static string[] _smeltSortingNames = null;
	private static string[] _specialSmeltNames = null;
	private static string[] _friendSortingNames = null;
	private static string[] _companionSortingNames = null;

	/// <summary>
	/// Returns labels indexed by ChessSorting value; for example, index 3 is the CombatType label.
	/// The array is built once, and later calls return the cached array without reading l10n again.
	/// </summary>
	public static string[] getChessmanSortingNames (DCLocalization l10n)
	{
		if (_chessmanSortingNames == null) {
			_chessmanSortingNames = new string[] {
				l10n.Get ("dialog_sort_create_at"),
				l10n.Get ("dialog_sort_rarity_desc"),
				l10n.Get ("dialog_sort_rarity"),
				l10n.Get ("dialog_sort_combat"),
				l10n.Get ("dialog_sort_summon_condition"),
			};
		}

		return _chessmanSortingNames;
	}

	/// <summary>
	/// Uses the same caching as getChessmanSortingNames; index i labels SmeltSorting value i.
	/// </summary>
	public static string[] getSmeltSortingNames (DCLocalization l10n)
	{
		if (_smeltSortingNames == null) {
			_smeltSortingNames = new string[] {
				l10n.Get ("dialog_sort_quality_desc"),
				l10n.Get ("dialog_sort_quality"),
				l10n.Get ("dialog_sort_rarity_desc"),
				l10n.Get ("dialog_sort_rarity"),
			};
		}

		return _smeltSortingNames;
	}

	public static string[] getSpecialSmeltSortingNames (DCLocalization l10n)
	{
		if (_specialSmeltNames == null) {
			_specialSmeltNames = new string[] {
				l10n.Get ("dialog_sort_rarity_desc"),
				l10n.Get ("dialog_sort_rarity"),
			};
		}

		return _specialSmeltNames;
	}

	public static string[] getFriendSortingNames (DCLocalization l10n)
	{
		if (_friendSortingNames == null) {
			_friendSortingNames = new string[] {
				l10n.Get ("dialog_sort_rank"),
				l10n.Get ("dialog_sort_login"),
			};
		}
		
		return _friendSortingNames;
	}

	public static string[] getCompanionSortingNames (DCLocalization l10n)
	{
		if (_companionSortingNames == null) {
			_companionSortingNames = new string[] {
				l10n.Get ("dialog_sort_friend_first"),
				l10n.Get ("dialog_sort_stranger_first"),
			};
		}
		
		return _companionSortingNames;
	}
	
	/// <summary>
	/// Stores the mode as its int value. The category key must match the one later passed to
	/// readSorting.
	/// </summary>
	public static void writeSorting (string category, FilterData.ChessSorting sorting)
	{
		PlayerPrefs.SetInt (category, (int)sorting);
	}

	public static void writeSorting (string category, FilterData.SmeltSorting sorting)
	{
		PlayerPrefs.SetInt (category, (int)sorting);
	}

	public static void writeSorting (string category, FilterData.SpecialSmeltSorting sorting)
	{
		PlayerPrefs.SetInt (category, (int)sorting);
	}

	public static void writeSorting (string category, FilterData.FriendSorting sorting)
	{
		PlayerPrefs.SetInt (category, (int)sorting);
	}

	public static void writeSorting (string category, FilterData.CompanionSorting sorting)
	{
		PlayerPrefs.SetInt (category, (int)sorting);
	}

	/// <summary>
	/// Reads the int stored under category, falling back to the default when the key is absent,
	/// then clamps it into the enum's range. With five ChessSorting members, a stored 7 becomes 4
	/// (SummonCondition) and -2 becomes 0 (CreateTimeDesc). The clamp relies on members being
	/// numbered from 0 with no gaps.
	/// </summary>
	public static FilterData.ChessSorting readSorting (string category, FilterData.ChessSorting defaultSorting)
	{
		int input = PlayerPrefs.GetInt (category, (int)defaultSorting);
		int maxValue = Enum.GetNames (typeof(FilterData.ChessSorting)).Length;
		input = Mathf.Clamp (input, 0, maxValue - 1);

		return (FilterData.ChessSorting)input;
	}

	/// <summary>
	/// Uses the same read-and-clamp as the ChessSorting overload; four members allow 0 to 3.
	/// </summary>
	public static FilterData.SmeltSorting readSorting (string category, FilterData.SmeltSorting defaultSorting)
	{
		int input = PlayerPrefs.GetInt (category, (int)defaultSorting);
		int maxValue = Enum.GetNames (typeof(FilterData.SmeltSorting)).Length;
		input = Mathf.Clamp (input, 0, maxValue - 1);
		
		return (FilterData.SmeltSorting)input;
	}

	public static FilterData.SpecialSmeltSorting readSorting (string category, FilterData.SpecialSmeltSorting defaultSorting)
	{
		int input = PlayerPrefs.GetInt (category, (int)defaultSorting);
		int maxValue = Enum.GetNames (typeof(FilterData.SpecialSmeltSorting)).Length;
		input = Mathf.Clamp (input, 0, maxValue - 1);
		
		return (FilterData.SpecialSmeltSorting)input;
	}

	public static FilterData.FriendSorting readSorting (string category, FilterData.FriendSorting defaultSorting)
	{
		int input = PlayerPrefs.GetInt (category, (int)defaultSorting);
		int maxValue = Enum.GetNames (typeof(FilterData.FriendSorting)).Length;
		input = Mathf.Clamp (input, 0, maxValue - 1);
		
		return (FilterData.FriendSorting)input;
	}

	public static FilterData.CompanionSorting readSorting (string category, FilterData.CompanionSorting defaultSorting)
	{
		int input = PlayerPrefs.GetInt (category, (int)defaultSorting);
		int maxValue = Enum.GetNames (typeof(FilterData.CompanionSorting)).Length;
		input = Mathf.Clamp (input, 0, maxValue - 1);
		
		return (FilterData.CompanionSorting)input;
	}

	/// <summary>
	/// Sorts every piece and keeps both leaders and units.
	/// </summary>
	public static List<BoxData.ChessData> sortChesspieces (BoxData.ChessData[] list, FilterData.ChessSorting sorting)
	{
		return sortChesspieces (list, sorting, true, true);
	}

	/// <summary>
	/// Returns a new sorted list, or null for a null array; the caller's array is copied, not
	/// reordered. Passing false for hasLeader or hasUnit drops pieces of that chessman type before
	/// sorting, while pieces of any other type stay.
	/// </summary>
	public static List<BoxData.ChessData> sortChesspieces (BoxData.ChessData[] list, FilterData.ChessSorting sorting, bool hasLeader, bool hasUnit)
	{
		if (list == null) {
			return null;
		}

		List<BoxData.ChessData> result = new List<BoxData.ChessData> (list);

		ResourceLoader rl = ResourceLoader.instance;
		// Filtering needs a definition lookup per piece, so it is skipped when both kinds are
		// wanted.
		if (!hasLeader || !hasUnit) {
			ChessmanData data;
			// Walks backward so that RemoveAt does not shift unvisited items and cause one to be
			// skipped.
			for (int i = result.Count - 1; i >= 0; i--) {
				data = rl.getChessmanData (result [i].chessId);
				if (data.type == Chessman.ChessmanType.Leader && !hasLeader) {
					result.RemoveAt (i);
				} else if (data.type == Chessman.ChessmanType.Unit && !hasUnit) {
					result.RemoveAt (i);
				}
			}
		}

		// Each case passes the filtered list to a method that sorts it in place and returns that
		// same list.
		switch (sorting) {
		case FilterData.ChessSorting.RarityDesc:
			return sortByRarityDesc (result, rl);

		case FilterData.ChessSorting.Rarity:
			return sortByRarity (result, rl);

		case FilterData.ChessSorting.CombatType:
			return sortByCombatType (result, rl);

		case FilterData.ChessSorting.SummonCondition:
			return sortBySummonCondition (result, rl);
		}
		
		// CreateTimeDesc and any value outside the enum fall through to newest-first.
		return sortByCreateTimeDesc (result, rl);
	}

	private static List<BoxData.ChessData> sortByCreateTimeDesc (List<BoxData.ChessData> list, ResourceLoader rl)
	{
		list.Sort (delegate(BoxData.ChessData x, BoxData.ChessData y) {
			// Negating the comparison puts the later createAt first. Equal times go to
			// compareChess, which loads both definitions itself because none are passed.
			int compareValue = (-1 * Comparer<DateTime>.Default.Compare (x.createAt, y.createAt));
			if (compareValue == 0) {
				return compareChess (x, y);
			}
			return compareValue;
		});

		return list;
	}

	private static List<BoxData.ChessData> sortByRarityDesc (List<BoxData.ChessData> list, ResourceLoader rl)
	{
		list.Sort (delegate(BoxData.ChessData x, BoxData.ChessData y) {
			ChessmanData dataX = rl.getChessmanData (x.chessId);
			ChessmanData dataY = rl.getChessmanData (y.chessId);
			int rarityX = dataX.rarity;
			int rarityY = dataY.rarity;

			// Leaders get 100 added. A rarity-3 leader compares as 103, so it sorts ahead of a
			// rarity-5 unit (5) in descending order and after it in ascending order.
			if (dataX.type == Chessman.ChessmanType.Leader) {
				rarityX += 100;
			}
			if (dataY.type == Chessman.ChessmanType.Leader) {
				rarityY += 100;
			}

			int compareValue = (-1 * Comparer<int>.Default.Compare (rarityX, rarityY));
			if (compareValue == 0) {
				return compareChess (x, y, dataX, dataY);
			}
			return compareValue;
		});
		
		return list;
	}

	/// <summary>
	/// This is the ascending counterpart of sortByRarityDesc with the same leader offset, so
	/// leaders come last.
	/// </summary>
	private static List<BoxData.ChessData> sortByRarity (List<BoxData.ChessData> list, ResourceLoader rl)
	{
		list.Sort (delegate(BoxData.ChessData x, BoxData.ChessData y) {
			ChessmanData dataX = rl.getChessmanData (x.chessId);
			ChessmanData dataY = rl.getChessmanData (y.chessId);
			int rarityX = dataX.rarity;
			int rarityY = dataY.rarity;
			
			if (dataX.type == Chessman.ChessmanType.Leader) {
				rarityX += 100;
			}
			if (dataY.type == Chessman.ChessmanType.Leader) {
				rarityY += 100;
			}
			
			int compareValue = Comparer<int>.Default.Compare (rarityX, rarityY);
			if (compareValue == 0) {
				return compareChess (x, y, dataX, dataY);
			}
			return compareValue;
		});
		
		return list;
	}

	/// <summary>
	/// Sorts quality from high to low with no leader offset; only sortSmeltChesspieces reaches this
	/// method and its ascending twin.
	/// </summary>
	private static List<BoxData.ChessData> sortByQualityDesc (List<BoxData.ChessData> list, ResourceLoader rl)
	{
		list.Sort (delegate(BoxData.ChessData x, BoxData.ChessData y) {
			ChessmanData dataX = rl.getChessmanData (x.chessId);
			ChessmanData dataY = rl.getChessmanData (y.chessId);
			int qualityX = dataX.quality;
			int qualityY = dataY.quality;
			
			int compareValue = (-1 * Comparer<int>.Default.Compare (qualityX, qualityY));
			if (compareValue == 0) {
				return compareChess (x, y, dataX, dataY);
			}
			return compareValue;
		});

		return list;
	}

	private static List<BoxData.ChessData> sortByQuality (List<BoxData.ChessData> list, ResourceLoader rl)
	{
		list.Sort (delegate(BoxData.ChessData x, BoxData.ChessData y) {
			ChessmanData dataX = rl.getChessmanData (x.chessId);
			ChessmanData dataY = rl.getChessmanData (y.chessId);
			int qualityX = dataX.quality;
			int qualityY = dataY.quality;
			
			int compareValue = Comparer<int>.Default.Compare (qualityX, qualityY);
			if (compareValue == 0) {
				return compareChess (x, y, dataX, dataY);
			}
			return compareValue;
		});

		return list;
	}

	/// <summary>
	/// Sorts ascending by the code from getUnitCombatValue, so melee pieces come first and pieces
	/// without a combat component come last.
	/// </summary>
	private static List<BoxData.ChessData> sortByCombatType (List<BoxData.ChessData> list, ResourceLoader rl)
	{
		list.Sort (delegate(BoxData.ChessData x, BoxData.ChessData y) {
			ChessmanData dataX = rl.getChessmanData (x.chessId);
			ChessmanData dataY = rl.getChessmanData (y.chessId);

			List<ChessmanComponentData> combatsX = dataX.getComponents<IUnitCombat>();
			List<ChessmanComponentData> combatsY = dataY.getComponents<IUnitCombat>();

			int compareValue = getUnitCombatValue(combatsX).CompareTo(getUnitCombatValue(combatsY));
			if (compareValue == 0) {
				return compareChess (x, y, dataX, dataY);
			}
			return compareValue;
		});
		
		return list;
	}

	/// <summary>
	/// Sorts ascending by getChessmanActionValue. Pieces with no action component (int.MinValue)
	/// lead, and leaders (a fixed 50) fall among units by that score.
	/// </summary>
	private static List<BoxData.ChessData> sortBySummonCondition (List<BoxData.ChessData> list, ResourceLoader rl)
	{
		list.Sort (delegate(BoxData.ChessData x, BoxData.ChessData y) {
			ChessmanData dataX = rl.getChessmanData (x.chessId);
			ChessmanData dataY = rl.getChessmanData (y.chessId);
			
			int compareValue = getChessmanActionValue(dataX).CompareTo(getChessmanActionValue(dataY));
			if (compareValue == 0) {
				return compareChess (x, y, dataX, dataY);
			}
			return compareValue;
		});
		
		return list;
	}

	/// <summary>
	/// Maps the first IUnitCombat component to a sort code; only combats[0] is checked. Codes are:
	/// none 100, AttackNearOne 0, RemoteAttack 10 plus range, CrossOne 20, PenetrationAttack 30
	/// plus range, any other name 50.
	/// </summary>
	private static int getUnitCombatValue (List<ChessmanComponentData> combats)
	{
		if (combats == null || combats.Count == 0) {
			return 100;
		}

		// This default range applies when the component has no range parameter, giving 12 for
		// RemoteAttack and 32 for PenetrationAttack. A range param of "4" gives 14 and 34 instead.
		int range = 2;
		// Melee to 0-9
		if (combats [0].name == "AttackNearOne") {
			return 0;
		}
		// Range to 10-19
		if (combats [0].name == "RemoteAttack") {
			if (combats [0].param != null) {
				if (combats [0].param.ContainsKey ("range")) {
					range = int.Parse (combats [0].param ["range"]);
				}
			}
			return 10 + range;
		}
		// Cross to 20-
		if (combats [0].name == "CrossOne") {
			return 20;
		}
		// Penetration to 30-
		if (combats [0].name == "PenetrationAttack") {
			if (combats [0].param != null) {
				if (combats [0].param.ContainsKey ("range")) {
					range = int.Parse (combats [0].param ["range"]);
				}
			}
			return 30 + range;
		}

		return 50;
	}
	
	/// <summary>
	/// Sums summon-condition scores from ConditionManager: the score of the first IChessmanAction
	/// component plus one score per entry in conditions. For example, an action scoring 5 with
	/// conditions scoring 2 and 3 yields 10.
	/// </summary>
	private static int getChessmanActionValue (ChessmanData chessmanData)
	{
		// Leaders skip scoring and always get 50.
		if (chessmanData.type == Chessman.ChessmanType.Leader) {
			return 50;
		}

		List<ChessmanComponentData> actions = chessmanData.getComponents<IChessmanAction> ();
		ConditionData[] conditions = chessmanData.conditions;
		
		// int.MinValue puts pieces without an action first. The sort compares with CompareTo, so
		// this extreme value cannot overflow the way a subtraction could.
		if (actions == null || actions.Count == 0) {
			return int.MinValue;
		}
		
		ChessmanComponentData actionData = actions[0];
		int score = 0;
		score = ConditionManager.getSummonConditionScoreForSorting(actionData.name, actionData.param);
		
		if (conditions == null || conditions.Length == 0) {
			return score;
		}
		
		int conditionScore = 0;
		for (int i = 0; i < conditions.Length; i++) {
			conditionScore += ConditionManager.getSummonConditionScoreForSorting(conditions[i].name, conditions[i].param);
		}
		
		return score + conditionScore;
	}

	/// <summary>
	/// Final tiebreak for every chess sort: shorter displayId first, then String.Compare when
	/// lengths are equal, then earlier createAt. Comparing length first makes digit-only ids of
	/// different lengths order by value, e.g. "9" before "10", where a plain string compare would
	/// put "10" first.
	/// </summary>
	private static int compareChess (BoxData.ChessData chessA, BoxData.ChessData chessB, ChessmanData dataA = null, ChessmanData dataB = null)
	{
		ResourceLoader rl = ResourceLoader.instance;
		// Callers that already fetched the definitions pass them in to avoid a second lookup.
		if (dataA == null) {
			dataA = rl.getChessmanData (chessA.chessId);
		}
		if (dataB == null) {
			dataB = rl.getChessmanData (chessB.chessId);
		}

		string displayIdA = dataA.displayId;
		string displayIdB = dataB.displayId;
		int compareValue = displayIdA.Length.CompareTo (displayIdB.Length);
		if (compareValue == 0) {
			// This String.Compare overload is culture-sensitive.
			compareValue = String.Compare (displayIdA, displayIdB);
			if (compareValue == 0) {
				return chessA.createAt.CompareTo (chessB.createAt);
			}
		}

		return compareValue;
	}

	/// <summary>
	/// Follows the same copy-and-sort contract as sortChesspieces, without leader or unit
	/// filtering. Rarity and values outside the enum use ascending rarity. The rarity sorts keep
	/// the leader offset; the quality sorts do not.
	/// </summary>
	public static List<BoxData.ChessData> sortSmeltChesspieces (BoxData.ChessData[] list, FilterData.SmeltSorting sorting)
	{
		if (list == null) {
			return null;
		}
		
		List<BoxData.ChessData> result = new List<BoxData.ChessData> (list);
		
		ResourceLoader rl = ResourceLoader.instance;
		
		switch (sorting) {
		case FilterData.SmeltSorting.QualityDesc:
			return sortByQualityDesc (result, rl);
		case FilterData.SmeltSorting.Quality:
			return sortByQuality (result, rl);
		case FilterData.SmeltSorting.RarityDesc:
			return sortByRarityDesc (result, rl);
		}
		
		return sortByRarity (result, rl);
	}

	/// <summary>
	/// Sorts a copy of the array by the rarity of the definition behind each entry's targetId.
	/// Rarity gives ascending order; RarityDesc and any other value give descending order. Null
	/// input returns null.
	/// </summary>
	public static List<SpecialSmeltData> sortSpecialSmeltData (SpecialSmeltData[] list, FilterData.SpecialSmeltSorting sorting)
	{
		if (list == null) {
			return null;
		}

		List<SpecialSmeltData> result = new List<SpecialSmeltData> (list);
		
		ResourceLoader rl = ResourceLoader.instance;
		
		switch (sorting) {
		case FilterData.SpecialSmeltSorting.Rarity:
			return sortSmeltDataByRarity (result, rl);
		}
		
		return sortSmeltDataByRarityDesc (result, rl);
	}

	/// <summary>
	/// Unlike the chess rarity sorts, this adds no leader offset, and ties fall back to
	/// String.Compare on targetId.
	/// </summary>
	private static List<SpecialSmeltData> sortSmeltDataByRarityDesc (List<SpecialSmeltData> smeltList, ResourceLoader rl)
	{
		smeltList.Sort (delegate(SpecialSmeltData x, SpecialSmeltData y) {
			ChessmanData dataX = rl.getChessmanData (x.targetId);
			ChessmanData dataY = rl.getChessmanData (y.targetId);
			int rarityX = dataX.rarity;
			int rarityY = dataY.rarity;
			
			int compareValue = (-1 * Comparer<int>.Default.Compare (rarityX, rarityY));
			if (compareValue == 0) {
				return String.Compare (x.targetId, y.targetId);
			}
			return compareValue;
		});
		
		return smeltList;
	}

	private static List<SpecialSmeltData> sortSmeltDataByRarity (List<SpecialSmeltData> smeltList, ResourceLoader rl)
	{
		smeltList.Sort (delegate(SpecialSmeltData x, SpecialSmeltData y) {
			ChessmanData dataX = rl.getChessmanData (x.targetId);
			ChessmanData dataY = rl.getChessmanData (y.targetId);
			int rarityX = dataX.rarity;
			int rarityY = dataY.rarity;
			
			int compareValue = Comparer<int>.Default.Compare (rarityX, rarityY);
			if (compareValue == 0) {
				return String.Compare (x.targetId, y.targetId);
			}
			return compareValue;
		});
		
		return smeltList;
	}

	/// <summary>
	/// Copies the array into a new list before sorting. LoginDate sorts by last token time, and any
	/// other value sorts by rank.
	/// </summary>
	public static List<RelationshipData.CompanionData> sortFriends (RelationshipData.CompanionData[] friends, FilterData.FriendSorting sorting)
	{
		List<RelationshipData.CompanionData> result = new List<RelationshipData.CompanionData> (friends);

		switch (sorting) {
		case FilterData.FriendSorting.LoginDate:
			return sortPlayersByLoginDate (result);
		}

		return sortPlayersByRank (result);
	}

	/// <summary>
	/// Sorts the caller's list in place and returns that same list. Stranger puts strangers first;
	/// any other value puts friends first.
	/// </summary>
	public static List<RelationshipData.CompanionData> sortCompanions (List<RelationshipData.CompanionData> companions, FilterData.CompanionSorting sorting)
	{
		switch (sorting) {
		case FilterData.CompanionSorting.Stranger:
			return sortPlayersByStranger (companions);
		}

		return sortPlayersByFriend (companions);
	}

	private static List<RelationshipData.CompanionData> sortPlayersByRank (List<RelationshipData.CompanionData> players)
	{
		players.Sort (delegate(RelationshipData.CompanionData x, RelationshipData.CompanionData y) {
			// Higher rank comes first.
			return -1 * Comparer<long>.Default.Compare (x.player.rank, y.player.rank);
		});

		return players;
	}

	private static List<RelationshipData.CompanionData> sortPlayersByLoginDate (List<RelationshipData.CompanionData> players)
	{
		players.Sort (delegate(RelationshipData.CompanionData x, RelationshipData.CompanionData y) {
			// Sorts ascending by lastTokenTime, so the earliest time comes first.
			return x.player.lastTokenTime.CompareTo (y.player.lastTokenTime);
		});
		
		return players;
	}

	/// <summary>
	/// Weights each player, 1000 for a stranger and 100 when available, then sorts by weight from
	/// high to low. Because 1000 outweighs 100, the groups run: available strangers (1100), other
	/// strangers (1000), available friends (100), other friends (0).
	/// </summary>
	private static List<RelationshipData.CompanionData> sortPlayersByStranger (List<RelationshipData.CompanionData> players)
	{
		players.Sort (delegate(RelationshipData.CompanionData x, RelationshipData.CompanionData y) {
			int valueX = 0;
			int valueY = 0;
			if (x.isStranger)
				valueX += 1000;
			if (x.available)
				valueX += 100;
			if (y.isStranger)
				valueY += 1000;
			if (y.available)
				valueY += 100;
			int compareValue = -1 * valueX.CompareTo(valueY);
			
			// Only equal weights reach the support-leader comparison, so the definitions are
			// loaded only for ties.
			if (compareValue == 0) {
				ResourceLoader rl = ResourceLoader.instance;
				return compareSupportLeader(rl.getChessmanData (x.player.getSupportLeader ()), rl.getChessmanData (y.player.getSupportLeader ()));
			}

			return compareValue;
		});
		
		return players;
	}

	/// <summary>
	/// Mirrors sortPlayersByStranger but gives the 1000 to non-strangers, so friends group ahead of
	/// strangers and availability decides order within each group.
	/// </summary>
	private static List<RelationshipData.CompanionData> sortPlayersByFriend (List<RelationshipData.CompanionData> players)
	{
		players.Sort (delegate(RelationshipData.CompanionData x, RelationshipData.CompanionData y) {
			int valueX = 0;
			int valueY = 0;
			if (!x.isStranger)
				valueX += 1000;
			if (x.available)
				valueX += 100;
			if (!y.isStranger)
				valueY += 1000;
			if (y.available)
				valueY += 100;
			int compareValue = -1 * valueX.CompareTo(valueY);
			
			if (compareValue == 0) {
				ResourceLoader rl = ResourceLoader.instance;
				return compareSupportLeader(rl.getChessmanData (x.player.getSupportLeader ()), rl.getChessmanData (y.player.getSupportLeader ()));
			}

			return compareValue;
		});
		
		return players;
	}

	/// <summary>
	/// Orders support leaders from high to low on each key in turn: component count (null counts as
	/// 0), then rarity, then displayId length, then reverse String.Compare. A leader with 3
	/// components comes before one with 2 whatever their rarity.
	/// </summary>
	private static int compareSupportLeader (ChessmanData dataA, ChessmanData dataB)
	{
		int rankA;
		if (dataA.components == null) {
			rankA = 0;
		} else {
			rankA = dataA.components.Length;
		}

		int rankB;
		if (dataB.components == null) {
			rankB = 0;
		} else {
			rankB = dataB.components.Length;
		}

		if (rankA != rankB) {
			return -1 * Comparer<int>.Default.Compare (rankA, rankB);
		}

		if (dataA.rarity != dataB.rarity) {
			return -1 * Comparer<int>.Default.Compare (dataA.rarity, dataB.rarity);
		}

		string displayIdA = dataA.displayId;
		string displayIdB = dataB.displayId;
		// Longer ids come first here, the opposite of compareChess.
		int compareValue = -1 * displayIdA.Length.CompareTo (displayIdB.Length);
		if (compareValue == 0) {
			return -1 * String.Compare (displayIdA, displayIdB);
		}
		return compareValue;
	}
}
