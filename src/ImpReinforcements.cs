/*
 * Implements a summon action with no animation of its own. Each row of summonData produces at most
 * one unit, chosen at random from the row and dropped on a random point valid for that unit. The
 * title, description and icon come from parameters, so one class can back differently presented
 * actions. The confirmed point is ignored: any map point is selectable, and the action needs at
 * least one empty point.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using UnityEngine;
using JsonFx.Json;

public class ImpReinforcements : ComponentImplement
{
    /// <summary>
    /// Parsed from JSON such as [["a","b"],["c"]]. It stays null when absent or unparsable, and
    /// then nothing is summoned.
    /// </summary>
    private string[][] summonData;
    /// <summary>
    /// Default localization keys and sprite name; init replaces each from its matching parameter.
    /// </summary>
    private string battleTitleKey = "battleinfo_dungeon_reinforcements_title";
    private string battleDescKey = "battleinfo_dungeon_reinforcements_desc";
    private string iconSprite = "action placeholder";
    private int costSP = 3;

    override public void init(Chessman chessman, IChessmanAction action, Dictionary<string,string> param)
    {
        base.init(chessman, action, param);
        if (param != null)
        {
            if (param.ContainsKey("actionSP")) { costSP = int.Parse(param["actionSP"]); }
            if (param.ContainsKey("summonData") && !string.IsNullOrEmpty(param["summonData"]))
            {
                try
                {
                    summonData = JsonReader.Deserialize<string[][]>(param["summonData"]);
                }
                catch (System.Exception ex)
                {
                    Debug.LogError("[ImpReinforcements][init] Parsing summonData failed. " + ex.Message);
                    Debug.LogError(param["summonData"]);
                    summonData = null;
                }
            }

            if (param.ContainsKey("iconSprite")) { iconSprite = param["iconSprite"]; }
            if (param.ContainsKey("battleTitleKey")) { battleTitleKey = param["battleTitleKey"]; }
            if (param.ContainsKey("battleDescKey")) { battleDescKey = param["battleDescKey"]; }
            
        }
    }

    override public string getBattleTitle()
    {
        return DCLocalization.instance.Get(battleTitleKey);
    }

    override public string getBattleDescription()
    {
        // The text is returned as is, with no placeholder substitution.
        return DCLocalization.instance.Get(battleDescKey);
    }

    override public string getIconSpriteName()
    {
        return iconSprite;
    }
    override public int getActionSP()
    {
        return costSP;
    }

    override public bool canDoAction()
    {
        return GamePlayManager.instance.bf.unitController.getEmptyPoints().Count > 0;
    }

    override public List<Vector3> getValidPoints()
    {
        return GamePlayManager.instance.bf.unitController.getFullMapPoints();
    }

    override public List<Vector3> getActionArea(Vector3 fromPoint)
    {
        return getValidPoints();
    }

    public override string descriptionForCannotPlayDialog()
    {
        return DCLocalization.instance.Get("bf_no_space_to_summon");
    }

    override public IEnumerator onConfirmPoint(Vector3 placeOn)
    {
        GamePlayManager gm = GamePlayManager.instance;

        int cost = getActionSP();
        if (_chessman.type == Chessman.ChessmanType.Leader && cost > 0)
        {
            _chessman.sp -= cost;
        }

        List<Vector3> emptyPoints = null;
        ChessmanData unitData = null;
        // Rows are processed in order and each summon is awaited before the next, so free points
        // are re-queried after each unit lands. Null rows, null ids and units with no valid spot
        // are skipped.
        for (int i = 0; summonData != null && i < summonData.Length; i++)
        {
            if (summonData[i] == null) { continue; }

            // UnityEngine.Random is named in full because System is imported and also defines
            // Random.
            int randomIdIndex = UnityEngine.Random.Range(0, summonData[i].Length);
            string id = summonData[i][randomIdIndex];
            if (id == null) { continue; }

            unitData = ResourceLoader.instance.getChessmanData(id);
            emptyPoints = getEmptyPoints(gm, unitData);
            if (emptyPoints.Count == 0) { continue; }


            int randomIndex = UnityEngine.Random.Range(0, emptyPoints.Count);
            Vector3 summonPoint = emptyPoints[randomIndex];
            yield return gm.StartCoroutine(gm.summonFlow.startFallingFlow(gm.getPlayer(_chessman.camp), _chessman, unitData, summonPoint));
        }

        // A final one-frame yield after all summons.
        yield return null;
    }

    private List<Vector3> getEmptyPoints(GamePlayManager gm, ChessmanData data)
    {
        return gm.bf.unitController.getValidSummonPoints(data, _chessman.camp);
    }
}
