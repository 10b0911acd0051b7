/*
 * Implements a leader action that plays a two-trail effect animation, restores destroyed chests,
 * then summons units at random free points. summonData is parsed once in init from a JSON array of
 * string arrays. It drives both the count shown in the description and the summons in
 * onConfirmPoint, where each inner array yields at most one unit, its id drawn at random from that
 * array. The confirmed point is not used for placement: getValidPoints offers the whole map and
 * canDoAction only requires that some empty point exists. Summons run one after another, and each
 * is awaited before the next spot is chosen.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using JsonFx.Json;

public class ImpMerryXmas : ComponentImplement
{
    /// <summary>
    /// One row per summon. If parsing fails it is left null, and the action then summons nothing.
    /// </summary>
    private string[][] summonData;
    /// <summary>
    /// Deducted only from a Leader and only when positive; replaced by the actionSP parameter when
    /// present.
    /// </summary>
    private int costSP = 3;


    override public void init(Chessman chessman, IChessmanAction action, Dictionary<string, string> param)
    {
        base.init(chessman, action, param);
        if (param.ContainsKey("actionSP")) { costSP = int.Parse(param["actionSP"]); }
        if (param.ContainsKey("summonData") && !string.IsNullOrEmpty(param["summonData"]))
        {
            try
            {
                summonData = JsonReader.Deserialize<string[][]>(param["summonData"]);
            }
            catch (System.Exception ex)
            {
                Debug.LogError("[ImpMerryXmas][init] Parsing summonData failed. " + ex.Message);
                Debug.LogError(param["summonData"]);
                summonData = null;
            }
        }
    }

    override public string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_merry_xmas_title");
    }

    override public string getBattleDescription()
    {
        // {num} is the row count of summonData: [["a","b"],["c"]] gives 2. It is 0 when no data
        // was given or parsing failed.
        return DCLocalization.instance.Get("battleinfo_merry_xmas_desc").Replace("{num}", (summonData == null ? 0 : summonData.Length).ToString());
    }

    override public string getIconSpriteName()
    {
        return "action merry xmas";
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

        // The animation and the chest recovery both finish before any unit falls, since each
        // coroutine is awaited in turn.
        yield return gm.StartCoroutine(performAnimation(gm));
        yield return gm.StartCoroutine(gm.bf.chestController.recoverDestroyChest(gm));

        List<Vector3> emptyPoints = null;
        ChessmanData unitData = null;
        // Example: [["a","b"],["c"]] summons two units, the first a or b with equal chance, the
        // second always c. Null rows and null ids are skipped without a summon.
        for (int i = 0; summonData != null && i < summonData.Length; i++)
        {
            if (summonData[i] == null) { continue; }

            // Random.Range with int arguments excludes the upper bound, so the index stays within
            // the row.
            int randomIdIndex = Random.Range(0, summonData[i].Length);
            string id = summonData[i][randomIdIndex];
            if (id == null) { continue; }

            unitData = ResourceLoader.instance.getChessmanData(id);
            // Free points are queried again for every row for two reasons: the previous summon now
            // occupies a point, and valid spots depend on the unit's data. A row whose unit has no
            // valid spot is skipped.
            emptyPoints = getEmptyPoints(gm, unitData);
            if (emptyPoints.Count == 0) { continue; }


            int randomIndex = Random.Range(0, emptyPoints.Count);
            Vector3 summonPoint = emptyPoints[randomIndex];
            yield return gm.StartCoroutine(gm.summonFlow.startFallingFlow(gm.getPlayer(_chessman.camp), _chessman, unitData, summonPoint));
        }

        yield return null;
    }

    private IEnumerator performAnimation(GamePlayManager gm)
    {
        Vector3 startPosition = gm.bf.getLocalPositionByChessman(_chessman);
        Vector3[] path0 = null;
        Vector3[] path1 = null;
        // Paths are given in grid points and mirrored vertically between camps. A Hero caster's
        // trails sweep from row 0 to row 4, and any other camp's from row 4 to row 0; the two
        // trails cross the middle row at opposite columns.
        if (_chessman.camp == DCPlayer.Camp.Hero)
        {
            path0 = new Vector3[] 
            {
                gm.bf.pointToLocalPosition(new Vector3(0, 0)),
                gm.bf.pointToLocalPosition(new Vector3(4, 2)),
                gm.bf.pointToLocalPosition(new Vector3(0, 4))
            };

            path1 = new Vector3[] 
            {
                gm.bf.pointToLocalPosition(new Vector3(4, 0)),
                gm.bf.pointToLocalPosition(new Vector3(0, 2)),
                gm.bf.pointToLocalPosition(new Vector3(4, 4))
            };
        }
        else
        {
            path0 = new Vector3[] 
            {
                gm.bf.pointToLocalPosition(new Vector3(0, 4)),
                gm.bf.pointToLocalPosition(new Vector3(4, 2)),
                gm.bf.pointToLocalPosition(new Vector3(0, 0))
            };

            path1 = new Vector3[] 
            {
                gm.bf.pointToLocalPosition(new Vector3(4, 4)),
                gm.bf.pointToLocalPosition(new Vector3(0, 2)),
                gm.bf.pointToLocalPosition(new Vector3(4, 0))
            };
        }

        float duration = 2;

        // Two pooled effects start at the caster and travel their two paths at the same time.
        List<GameObject> fxList = gm.resourcePool.getNextObject("pl rainbow blaze 03", 2);
        fxList[0].placeIn(gm.bf.effectFolder, startPosition);
        fxList[1].placeIn(gm.bf.effectFolder, startPosition);

        Hashtable param0 = new Hashtable();
        param0["path"] = path0;
        param0["movetopath"] = false;
        // Path points come from pointToLocalPosition, so iTween must treat them as local
        // positions.
        param0["islocal"] = true;
        param0["time"] = duration;
        param0["ignoretimescale"] = false;
        param0["easetype"] = iTween.EaseType.linear;


        Hashtable param1 = new Hashtable();
        param1["path"] = path1;
        param1["movetopath"] = false;
        param1["islocal"] = true;
        param1["time"] = duration;
        param1["ignoretimescale"] = false;
        param1["easetype"] = iTween.EaseType.linear;


        iTween.MoveTo(fxList[0], param0);
        iTween.MoveTo(fxList[1], param1);
        // Total runtime is about 2 + 0.2 + 0.5 + 0.5 = 3.2 seconds: travel, a short pause, the
        // return to the caster, then time for the stopped particles to die out.
        yield return new WaitForSeconds(duration + 0.2f);

        DCTweenPosition.Begin(fxList[0], 0.5f, startPosition);
        DCTweenPosition.Begin(fxList[1], 0.5f, startPosition);
        WaitForSeconds delay = new WaitForSeconds(0.5f);
        yield return delay;

        fxList[0].GetComponent<ParticleSystem>().Stop();
        fxList[1].GetComponent<ParticleSystem>().Stop();

        yield return delay;
    }


    /// <summary>
    /// Points where this unit may be summoned for the caster's camp.
    /// </summary>
    private List<Vector3> getEmptyPoints(GamePlayManager gm, ChessmanData data)
    {
        return gm.bf.unitController.getValidSummonPoints(data, _chessman.camp);
    }
}
