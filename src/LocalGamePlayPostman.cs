/*
 * Supplies the dungeon layout for a local game by first reading a persisted BattlefieldData record
 * under the key "d_2" and returning its dungeonData. The built-in layout is used only when that
 * read gives null; in that case an error is logged and a fixed setup is assembled in code. The
 * fixed setup has one strategy, a chessman list, four start points, three enchantments, two
 * castles plus a default castle, and hero leader and chessman lists. A separate helper builds a
 * shuffled 28-card list from seven card ids.
 */
using UnityEngine;
using System.Collections.Generic;

public class LocalGamePlayPostman:DungeonDataPostman
{

    /// <summary>
    /// The persisted record always wins; the fallback below is only reached when readPersistentData
    /// returns null, and a new DungeonData is built on each such call.
    /// </summary>
    public override DungeonData getDungeonData()
    {
        BattlefieldData bdata = DCIo.instance.readPersistentData<BattlefieldData> ("d_2");
        if(bdata != null)
            return bdata.dungeonData;

        Debug.LogError("Cannot load dungeon data, use local data instead");

        DungeonData dungeonData = new DungeonData();

        // The fallback uses a single strategy entry, selected by its name string "RandomStrategy".
        dungeonData.dungeonStrategy = new DungeonData.StrategyData[1];
        dungeonData.dungeonStrategy[0] = new DungeonData.StrategyData();
        dungeonData.dungeonStrategy[0].name = "RandomStrategy";

        //----------------------------------------------------start point-------
        dungeonData.dungeonChessmanList = new string[] {
            "1",
            "1",
        };

        dungeonData.startPoints = null;
        // Four start points, two per camp. Each holds a chessman id string, a board cell packed
        // into a Vector3 with z left at 0, and the owning camp. The Hero units sit at (4,0) and
        // (4,1), the Dungeon units at (2,2) and (0,4).
        dungeonData.startPoints = new DungeonChessmanStartData[4];
        dungeonData.startPoints[0] = new DungeonChessmanStartData(
                                    "74",
                                    new Vector3(2, 2),
                                    DCPlayer.Camp.Dungeon) ;
        dungeonData.startPoints[1] = new DungeonChessmanStartData(
                                    "184",
                                    new Vector3(4 ,0),
                                    DCPlayer.Camp.Hero) ;
        dungeonData.startPoints[2] = new DungeonChessmanStartData(
                                    "184",
                                    new Vector3(4 , 1),
                                    DCPlayer.Camp.Hero) ;
        dungeonData.startPoints[3] = new DungeonChessmanStartData(
                                    "1",
                                    new Vector3(0, 4),
                                    DCPlayer.Camp.Dungeon) ;

        // Three enchantments share the "test_altar" id on row 1, columns 1 to 3, one each for the
        // Hero, Dungeon and Neutral camps.
        dungeonData.enchantments = new EnchantmentStartData[3] ;
        dungeonData.enchantments[0] = new EnchantmentStartData(
                                    "test_altar",
                                    new Vector3(1,1),
                                    DCPlayer.Camp.Hero) ;
        dungeonData.enchantments[1] = new EnchantmentStartData(
                                    "test_altar",
                                    new Vector3(2,1),
                                    DCPlayer.Camp.Dungeon) ;
        dungeonData.enchantments[2] = new EnchantmentStartData(
                                    "test_altar",
                                    new Vector3(3, 1),
                                    DCPlayer.Camp.Neutral) ;

        //-------------------------------castle-------------------------------
        dungeonData.castles = new CastleData[2];
        // The two castles share the same numeric arguments and style and differ only in cell:
        // (0,2) and (4,2). defaultCastle instead uses -1 values, Style.None and the origin.
        dungeonData.castles[0] = new CastleData(5, 0, 5, 0, GamePlayCastle.Style.Castle1, new Vector3(0,2));
        dungeonData.castles[1] = new CastleData(5, 0, 5, 0, GamePlayCastle.Style.Castle1, new Vector3(4,2));
        dungeonData.defaultCastle = new CastleData(-1, 0, -1, 0, GamePlayCastle.Style.None, Vector3.zero);

        //-------------------------------hero---------------------------------
        dungeonData.heroLeaderList = new string[] {
            "hero_1_cyanogen",
            "hero_12:{\"sp\":6}"
        };
        // Entries mix plain id strings with inline JSON objects that carry an id and a component
        // list. The leader list above likewise mixes a bare name with a name followed by ":" and a
        // JSON object.
        dungeonData.heroChessmanList = new string[] {
            "173",
            "1",
            "{\"id\":\"2\",\"components\":[{\"type\":\"ChessmanAction\",\"name\":\"MoveToBattlefield\"},{\"type\":\"UnitCombat\",\"name\":\"CrossOne\"}]}",
             "1"
        };

        return dungeonData;
    }


    /// <summary>
    /// Builds 28 card ids, four copies each of "1", "2", "3", "4", "5", "8" and "9", and returns
    /// them in shuffled order as a new array.
    /// </summary>
    private string[] getRandomListForDemo()
    {
        List<string> cards = new List<string> (new string[] {
            "1", "1", "1", "1","2","2","2","2","3","3","3","3",
            "4","4","4","4", "5","5","5","5","8","8","8","8","9","9","9","9"});


        // Each position i is swapped with an index picked from the whole list. The int overload of
        // Random.Range excludes its upper bound, so r_idx stays within 0..Count-1; for example,
        // i=0 with r_idx=5 exchanges the first and sixth cards.
        for(int i=0; i<cards.Count; ++i)
        {
            int r_idx = UnityEngine.Random.Range(0, cards.Count);
            string tmp = cards[i];
            cards[i] = cards[r_idx];
            cards[r_idx] = tmp;
        }

        return cards.ToArray();
    }
}
