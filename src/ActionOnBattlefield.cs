/*
 * Connects a chessman's playable action to a step-driven play flow, and hands the action's content
 * to a ComponentImplement built from the component's params. onAddToChessman creates the implement
 * from its "name" param, reads the ultimate flag and passes any JSON "param" dictionary to the
 * implement's init. The step controller then calls onEnterStep for a hand, skill-icon or
 * valid-point step. The first two show one enlarged Enable flag or a cannot-play dialog, and the
 * last runs onConfirmPoint as a coroutine. enableFlagList is shared by the enter, leave and quit
 * handlers, so the flag shown on entry is the one shrunk and hidden later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;

public class ActionOnBattlefield : ChessmanComponent, IChessmanAction
{
    /// <summary>
    /// Records which kind of step was entered so onLeaveStep can choose the matching cleanup.
    /// </summary>
    protected enum ActionState
    {
        Hand,
        SkillIcon,
        SacrificeUnit,
        ValidPoint,
    }

    protected ComponentImplement _implement;
    protected bool _isUltimate;
    protected ActionState state;
    protected List<GamePlayFlag> enableFlagList;

	public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender)
	{
		base.onAddToChessman(chessman, data, sender);
		var componentData = data as ChessmanComponentData;
        if (null == componentData.param)
		{	Debug.LogError("[ActionOnBattlefield][onAdd] This component requires param");	return;	}
        if (!componentData.param.ContainsKey("name"))
        {   Debug.LogError("[ActionOnBattlefield][onAdd] This component requires 'name' param");    return;    }
		// The implement is created by type name with ScriptableObject.CreateInstance; if the
		// result is not a ComponentImplement the cast yields null, the error is logged and init is
		// skipped.
		_implement = ScriptableObject.CreateInstance(componentData.param["name"]) as ComponentImplement;
        if (null == _implement)
        {   Debug.LogError("[ActionOnBattlefield][onAdd] Create implement failed, name: " + componentData.param["name"]);   return;    }

        // bool.Parse accepts "true" or "false" in any letter case and throws on any other text.
        if (componentData.param.ContainsKey("ultimate"))
        {   _isUltimate = bool.Parse(componentData.param["ultimate"]);    }
        Dictionary<string, string> param;
        if (componentData.param.ContainsKey("param"))
        {   param = JsonReader.Deserialize<Dictionary<string, string>>(componentData.param["param"]);  }
        else
        {   param = null;   }

        _implement.init(chessman, this, param);
	}

    public override string getBattleTitle()
    {
        var localization = DCLocalization.instance;
        // Fills the localized "skill_format" template, taking {skill_name} from the implement and
        // {sp} from actionSP, so an implement returning -1 shows "-1".
        var title = localization.Get("skill_format");
        title = title.Replace("{skill_name}", _implement.getBattleTitle());
        title = title.Replace("{sp}", actionSP().ToString());
        return title;
    }

    public override string getBattleDescription()
    {   return _implement.getBattleDescription();   }

    public override bool canBeDispelled()
    {   return false;   }

    public string iconSpriteName()
    {   return _implement.getIconSpriteName();  }

    public int actionSP()
    {   return _implement.getActionSP();    }

    public SkillIcon.SkillType skillType()
    {   return _implement.getActionType();  }

    public bool isUltimate()
    {   return _isUltimate;  }

    public string getDungeonSkillTitle()
    {   return _implement.getBattleTitle(); }

    /// <summary>
    /// Playable only when the chessman's condition manager allows actions and the implement reports
    /// it can act, for example when a summon point is free.
    /// </summary>
    public virtual bool canPlay()
    {   return (_chessman.cm.checkActionConditions() && _implement.canDoAction());    }

    /// <summary>
    /// Hand and skill-icon steps both go through enterHandStep, while a valid-point step carries
    /// the chosen point; any other step is only logged, and state keeps its previous value.
    /// </summary>
    public virtual void onEnterStep(Step sender)
    {
        var step1 = sender as StepHandChessman;
        if (null != step1)
        {
            state = ActionState.Hand;
            enterHandStep();	        
        }
        else
        {
            var step2 = sender as StepSkillIcon;
            if (null != step2)
            {
                state = ActionState.SkillIcon;
                enterHandStep();
                return;
            }
            var step3 = sender as StepValidPoint;
            if (null != step3)
            {
                state = ActionState.ValidPoint;
                enterValidPointStep(step3);
                return;
            }
            Debug.LogError("[ActionOnBattlefield][onEnterStep] Cannot handle this step : " + sender.stepName());
        }
    }

    public virtual void onLeaveStep(Step nextStep)
    {
        // Dispatches on the state saved by onEnterStep, so it depends on onEnterStep having run
        // earlier for this action.
        switch (state)
        {
            case ActionState.Hand:
            case ActionState.SkillIcon:
                leaveHandStep(nextStep);
                break;
            case ActionState.ValidPoint:
                leaveValidPointStep();
                break;
        }
    }

    public virtual void onQuitStep()
    {
        var gm = GamePlayManager.instance;

        // Runs when the step flow is abandoned; it shrinks and hides the flag only if
        // enterHandStep produced one.
        if (null != enableFlagList && enableFlagList.Count > 0)
        {
            toSmallFlag(enableFlagList[0]);
            gm.prefabCenter.hideGamePlayFlags(enableFlagList);
        }
    }

    /// <summary>
    /// Order matters: the UI is held, the ultimate banner plays, skill actions fire the
    /// leader-skill event, the implement applies its effect, the dead flow runs after that effect,
    /// and only then is the UI released.
    /// </summary>
    public virtual IEnumerator onConfirmPoint(Vector3 placeOn)
    {
		var gm = GamePlayManager.instance;
        gm.holdUI();

        if (_isUltimate)
        {   //  Display the ult banner
            yield return StartCoroutine(gm.uiController.ultimateController.playUltimateAnimation(_chessman.ultimateName, _chessman.camp));
        }

        if (_implement.isSkillAction())
        {   //  Trigger leader skill event
            var skillEventData = gm.eventCenter.defaultData(ChessmanComponent.Type.OnLeaderSkill);
            skillEventData["chessman"] = _chessman;
            skillEventData["actionAddon"] = this;
            yield return gm.StartCoroutine(gm.eventCenter.startEvent(ChessmanComponent.Type.OnLeaderSkill, _chessman, skillEventData));
        }

        yield return gm.StartCoroutine(_implement.onConfirmPoint(placeOn));

		yield return gm.StartCoroutine(GamePlayManager.instance.deadFlow.runDeadFlow());

        // Only hero-camp leaders are reported through didPlayedLeader.
        if (_chessman.type == Chessman.ChessmanType.Leader && (DCPlayer.Camp.Hero == _chessman.camp))
        {
            gm.hero.didPlayedLeader(_chessman);
        }
		
        gm.releaseUI();
    }

    public List<Vector3> getValidPoints()
    {	return _implement.getValidPoints();		}

    protected virtual void enterHandStep()
    {
        var gm = GamePlayManager.instance;
        if (canPlay())
        {
            #region Enable flag
            // Takes one Enable flag, enlarges it over the board and attaches a UEHEnableFlag
            // handler bound to this action; when the action is not playable, the step chain is
            // broken and the reason is shown instead.
            enableFlagList = gm.prefabCenter.getGamePlayFlags(1, GamePlayFlag.Style.Enable);
            enableFlagList[0] = toBigFlag(enableFlagList[0]);
            var handler = new UEHEnableFlag();
            handler.init(this);
            enableFlagList[0].setHandler(handler);
            #endregion
        }
        else
        {
            gm.stepController.breakSteps();
            showCannotPlayDialog(gm);
        }
    }

    protected virtual void leaveHandStep(Step nextStep)
    {
        // Shrinks the flag back from toBigFlag's size before hiding it.
        toSmallFlag(enableFlagList[0]);
		GamePlayManager.instance.prefabCenter.hideGamePlayFlags(enableFlagList);
    }
    
    protected void enterValidPointStep(StepValidPoint step)
    {
        var gm = GamePlayManager.instance;
		// StartCoroutine runs onConfirmPoint up to its first yield, which calls holdUI, before
		// breakSteps ends the step chain.
		var point = step.getPoint();
		gm.StartCoroutine(this.onConfirmPoint(point));
		gm.stepController.breakSteps();
    }
	
    protected void leaveValidPointStep()
    {

    }

    protected GamePlayFlag toBigFlag(GamePlayFlag flag)
    {
        var gm = GamePlayManager.instance;
        // Moves the flag to board point (2,2) and sizes it 640x640; refreshing the collider keeps
        // the clickable area matched to the new size.
        flag.point = new Vector3(2, 2);
        flag.transform.localPosition = gm.bf.pointToLocalPosition(flag.point, 0);

        flag.sprite.width = 640;
        flag.sprite.height = 640;
        NGUITools.UpdateWidgetCollider(flag.gameObject);
        return flag;
    }

    protected GamePlayFlag toSmallFlag(GamePlayFlag flag)
    {
        // Resets the scale and the 128x128 size but leaves the position where toBigFlag placed it.
        flag.transform.localScale = Vector3.one;

        flag.sprite.width = 128;
        flag.sprite.height = 128;
        NGUITools.UpdateWidgetCollider(flag.gameObject);
        return flag;
    }

    protected void showCannotPlayDialog(GamePlayManager gm)
    {
        // The condition manager's reason takes priority; the implement's text is used when that
        // reason is null or empty.
        var desc = _chessman.cm.getCannotDoActionDesc();
        if (string.IsNullOrEmpty(desc))
        {   desc = _implement.descriptionForCannotPlayDialog();    }
        showCannotPlayDialog(gm, desc);
    }

    protected void showCannotPlayDialog(GamePlayManager gm, string description)
    {
        var buttonList = new List<ButtonInfo>();
        buttonList.Add(gm.uiController.dialogController.okThenCloseButton(null));
        gm.uiController.dialogController.showSmallDialog(description, buttonList, false);
    }
}
