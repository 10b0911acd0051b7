/*
 * Deals damage to the opposing camp's chessmen, and each hit rolls its own whole-number power
 * between minPower and maxPower. Any map point can be confirmed, and the point is ignored.
 * onConfirmPoint charges SP, waits for the firestorm effect to finish, then runs the damage flow.
 * The damage data is built for all targets first, then their takeDamage coroutines are started
 * together, and the event center's startEvent is awaited last. getPower and getTargetList are
 * virtual, so a subclass can change the roll or the target set.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class ImpFireStorm : ComponentImplement
{
    /// <summary>
    /// The default of -1 means no SP is taken until init supplies a positive actionSP.
    /// </summary>
    protected int costSP = -1;
    private float minPower = 1;
    private float maxPower = 3;

    public ImpFireStorm()
    {
    }

    #region implements

    public override void init(Chessman chessman, IChessmanAction action, Dictionary<string, string> param)
    {
        base.init(chessman, action, param);
        if (param != null)
        {
            if (param.ContainsKey("actionSP"))
            {
                costSP = int.Parse(param["actionSP"]);
            }
            if (param.ContainsKey("minPower"))
            {
                minPower = float.Parse(param["minPower"]);
            }
            if (param.ContainsKey("maxPower"))
            {
                maxPower = float.Parse(param["maxPower"]);
            }
        }

        // Swaps an inverted pair so the roll range stays valid. For example, minPower 5 and
        // maxPower 2 become 2 and 5.
        if (minPower > maxPower)
        {
            float temp = minPower;
            minPower = maxPower;
            maxPower = temp;
        }
    }

    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_firestorm_title");
    }

    public override string getBattleDescription()
    {
        string desc = DCLocalization.instance.Get("battleinfo_firestorm_desc");
        desc = desc.Replace("{min}", System.Convert.ToString(minPower)).Replace("{max}", System.Convert.ToString(maxPower));

        return desc;
    }

    public override string getIconSpriteName()
    {
        return "action firestorm";
    }

    public override int getActionSP()
    {
        return costSP;
    }

    public override bool canDoAction()
    {
        return true;
    }

    public override List<Vector3> getValidPoints()
    {
        GamePlayManager gm = GamePlayManager.instance;
        return gm.bf.unitController.getFullMapPoints(); 
    }

    public override List<Vector3> getActionArea(Vector3 fromPoint)
    {
        return getValidPoints();
    }

    public override string descriptionForCannotPlayDialog()
    {
        return DCLocalization.instance.Get("you_cannot_do_it");
    }


    public override IEnumerator onConfirmPoint(Vector3 placeOn)
    {
        GamePlayManager gm = GamePlayManager.instance;
        int sp = getActionSP();
        if(_chessman.type == Chessman.ChessmanType.Leader && sp > 0)
        {
            _chessman.sp -= sp;
        }

        // The damage flow starts only after the effect coroutine ends, so the hits land once the
        // visuals are done.
        yield return gm.StartCoroutine(waitForFireStorm(gm));
        yield return gm.StartCoroutine(runDamageFlow(gm)); 
    }

    private IEnumerator waitForFireStorm(GamePlayManager gm)
    {
        GameObject effect = gm.resourcePool.getNextObject("firestorm");
        effect.transform.parent = gm.bf.effectFolder;
        effect.transform.localScale = Vector3.one;
        Firestorm firestorm = effect.GetComponent<Firestorm>();
        // The effect receives the effect folder and the gameplay panel object. The pooled object
        // is hidden once the effect's enumerator finishes.
        yield return firestorm.startEffect(gm.bf.effectFolder, gm.uiController.gameplayPanel.gameObject);
        NGUITools.SetActiveSelf(effect, false);
    }

    private IEnumerator runDamageFlow(GamePlayManager gm)
    {
        List<Chessman> targets = getTargetList(gm);
        targets = gm.bf.unitController.filterZeroHp(targets);
        if(targets == null || targets.Count == 0)
        {
            yield break;
        }

        // Each target's data gets its own getPower call, so targets can take different damage from
        // the same cast.
        List<System.Collections.Hashtable> dataList = new List<System.Collections.Hashtable>(targets.Count);
        for(int i=0, count = targets.Count;i<count;++i)
        {
            System.Collections.Hashtable data = gm.eventCenter.getDefaultDamageData(_chessman, _action as IAddon, targets[i]);
            data["power"] = getPower();
            dataList.Add(data);
        }

        for(int i=0, count=targets.Count;i<count;++i)
        {
            // These coroutines are started without being awaited, so all targets take damage at
            // the same time. The null first argument passes no attacking chessman, unlike the
            // fireball.
            gm.StartCoroutine(targets[i].takeDamage(null, dataList[i]));
        }

        yield return gm.StartCoroutine(gm.eventCenter.startEvent());
    }

	protected virtual float getPower()
	{
		// The int overload of Random.Range excludes its max, hence the +1. With bounds 1 and 3 the
		// roll is 1, 2 or 3. Fractional bounds are truncated first, so 1.5 to 3.9 also gives 1 to
		// 3.
		return Random.Range((int)minPower, (int)maxPower + 1);
	}

    protected virtual List<Chessman> getTargetList(GamePlayManager gm)
    {
        // The camp that is hit is the other one from the caster's; as for the fireball, a dungeon
        // caster chooses with the ImmuneLeaderSkill filter and any other with Regular.
        if(_chessman.camp == DCPlayer.Camp.Dungeon)
        {
            return gm.bf.unitController.getChessmanList(
                DCPlayer.Camp.Hero, 
                UnitController.CapabilityFilterLevel.ImmuneLeaderSkill
            );
        }
        else
        {
            return gm.bf.unitController.getChessmanList(
                DCPlayer.Camp.Dungeon, 
                UnitController.CapabilityFilterLevel.Regular
            );
        }
    }

    #endregion
}
