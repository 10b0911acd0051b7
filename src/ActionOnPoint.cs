/*
 * Drives a point-targeted chessman action through the step flow and hands the action's content to
 * a ComponentImplement created by class name from the component's parameters. onAddToChessman
 * builds and initialises that implement, and the title, SP, icon, valid-point and play checks all
 * forward to it. When a step is entered, onEnterStep records its kind in state and shows a set of
 * GamePlayFlags: enable flags on valid points, then action or special flags around the chosen
 * point plus one confirm flag. onLeaveStep uses the recorded state to hide the matching set,
 * confirming runs onConfirmPoint as a coroutine with the UI held, and onQuitStep hides and empties
 * all four flag lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This is a base class for action on point.
/// </summary>
public class ActionOnPoint : ChessmanComponent, IChessmanAction
{
// MARK: FIELD

    protected ComponentImplement _implement;
    /// <summary>
    /// Defaults to false and is set only from the optional 'ultimate' parameter; when true,
    /// onConfirmPoint plays the chessman's ultimate animation before the skill runs.
    /// </summary>
    protected bool _isUltimate;

    // state
    protected enum ActionState
    {
        Hand,
        SkillIcon,
        SacrificeUnit,
        ValidPoint,
        ConfirmPoint,
        SelectPoint,
    }
    /// <summary>
    /// Written by onEnterStep just before each enter handler runs and read by onLeaveStep to choose
    /// the matching leave handler, so the right flags are hidden only when entering and leaving
    /// happen in pairs.
    /// </summary>
    protected ActionState state;

    /// <summary>
    /// list of enable GamePlayFlag
    /// </summary>
    protected List<GamePlayFlag> enableFlagList;
    /// <summary>
    /// list of action area GamePlayFlag
    /// </summary>
    protected List<GamePlayFlag> actionFlagList;
    /// <summary>
    /// list of special area GamePlayFlag
    /// </summary>
    protected List<GamePlayFlag> specialFlagList;
    /// <summary>
    /// list of confirm GamePlayFlag
    /// </summary>
    protected List<GamePlayFlag> confirmFlagList;

// MARK: - IChessmanAction

    public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender)
    {
        base.onAddToChessman(chessman, data, sender);

        ChessmanComponentData d = data as ChessmanComponentData;
        // Each check below logs an error and returns early, leaving _implement unset or not yet
        // initialised.
        if (d.param == null)
        {
            Debug.LogError("[ActionOnPoint][onAdd] This component requires param");
            return;
        }

        // data
        if (!d.param.ContainsKey("name"))
        {
            Debug.LogError("[ActionOnPoint][onAdd] This component requires 'name' param");
            return;
        }
        // The 'name' parameter is a class name: ScriptableObject.CreateInstance builds that type,
        // and the 'as' cast gives null if the type cannot be created or is not a
        // ComponentImplement, which the next check reports.
        _implement = ScriptableObject.CreateInstance(d.param["name"]) as ComponentImplement;
        if (_implement == null)
        {
            Debug.LogError("[ActionOnPoint][onAdd] Create implement failed, name: " + d.param["name"]);
            return;
        }

        if (d.param.ContainsKey("ultimate"))
        {
            // bool.Parse accepts only 'true' or 'false' (any letter case, surrounding spaces
            // allowed) and throws on any other text.
            _isUltimate = bool.Parse(d.param["ultimate"]);
        }

        Dictionary<string, string> e = null;
        if (d.param.ContainsKey("param"))
        {
            // The nested 'param' value is a JSON object string read into a string-to-string
            // dictionary; when it is absent, init receives null, so implementations must cope with
            // a null parameter map.
            e = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, string>>(d.param["param"]);
        }
        // Gives the implement its chessman, this action and the parsed parameters; the implement's
        // isSkillAction reads the chessman stored here.
        _implement.init(chessman, this, e);
    }

    public override string getBattleTitle()
    {
        DCLocalization local = DCLocalization.instance;
        string format = local.Get("skill_format");
        // Fills the localised 'skill_format' template, e.g. a template '{skill_name} ({sp})' with
        // title 'Fire' and cost 3 becomes 'Fire (3)'.
        format = format.Replace("{skill_name}", _implement.getBattleTitle());
        format = format.Replace("{sp}", actionSP().ToString());

        return format;
    }

    public override string getBattleDescription()
    {
        return _implement.getBattleDescription();
    }

    public override bool canBeDispelled()
    {
        return false;
    }

    /// <summary>
    /// Get the sprite name of action icon.
    /// </summary>
    public string iconSpriteName()
    {
        return _implement.getIconSpriteName();
    }

    /// <summary>
    /// SP required.
    /// </summary>
    public int actionSP()
    {
        // Taken from the implement; the base ComponentImplement returns -1 unless a subclass
        // overrides it.
        return _implement.getActionSP();
    }

    /// <summary>
    /// Whether it is a proactive action or passive.
    /// </summary>
    public SkillIcon.SkillType skillType()
    {
        return _implement.getActionType();
    }

    /// <summary>
    /// Check if this is an ultimate skill.
    /// </summary>
    public bool isUltimate()
    {
        return _isUltimate;
    }

    /// <summary>
    /// The title in dungeon skill result UI.
    /// </summary>
    public string getDungeonSkillTitle()
    {
        return _implement.getBattleTitle();
    }

    /// <summary>
    /// The component can play or not.
    /// It will be used to determine the skill icon is active or not.
    /// e.g. In a battle, the chessman cannot play if its sp is 0.
    /// </summary>
    public virtual bool canPlay()
    {
        // Both the chessman's shared action conditions and the implement's own check must pass;
        // the base ComponentImplement's canDoAction returns false, so an implement that does not
        // override it can never be played.
        return _chessman.cm.checkActionConditions() && _implement.canDoAction();
    }

    public virtual void onEnterStep(Step sender)
    {
        // Step types are tested in order and the first match wins; Hand and SkillIcon steps share
        // enterHandStep and differ only in the recorded state.
        StepHandChessman step0 = sender as StepHandChessman;
        if (step0 != null)
        {
            state = ActionState.Hand;
            enterHandStep();
            return;
        }

        StepSkillIcon step1 = sender as StepSkillIcon;
        if (step1 != null)
        {
            state = ActionState.SkillIcon;
            enterHandStep();
            return;
        }

        StepValidPoint step2 = sender as StepValidPoint;
        if (step2 != null)
        {
            state = ActionState.ValidPoint;
            enterValidPointStep(step2);
            return;
        }

        StepConfirmPoint step3 = sender as StepConfirmPoint;
        if (step3 != null)
        {
            state = ActionState.ConfirmPoint;
            enterConfirmPointStep(step3);
            return;
        }

        // Any other step type is only logged, and state keeps its previous value.
        Debug.LogError("[ActionOnPoint][onEnterStep] Cannot handle this step : " + sender.stepName());
    }

    public virtual void onLeaveStep(Step nextStep)
    {
        // Dispatches on the state recorded at entry rather than on nextStep; states with no case
        // here have nothing to hide.
        switch (state)
        {
        case ActionState.Hand:
        case ActionState.SkillIcon:
            leaveHandStep(nextStep);
            break;
        case ActionState.ValidPoint:
            leaveValidPointStep();
            break;
        case ActionState.ConfirmPoint:
            leaveConfirmPointStep();
            break;
        }
    }

    /// <summary>
    /// When current step is break, this function will be called.
    /// </summary>
    public virtual void onQuitStep()
    {
        GamePlayManager gm = GamePlayManager.instance;

        // hide enable flags
        if (enableFlagList != null)
        {
            gm.prefabCenter.hideGamePlayFlags(enableFlagList);
            enableFlagList.Clear();
        }

        // hide action flags
        if (actionFlagList != null)
        {
            gm.prefabCenter.hideGamePlayFlags(actionFlagList);
            actionFlagList.Clear();
        }

        // hide special flags
        if (specialFlagList != null)
        {
            gm.prefabCenter.hideGamePlayFlags(specialFlagList);
            specialFlagList.Clear();
        }

        // hide confirm flags
        if (confirmFlagList != null)
        {
            gm.prefabCenter.hideGamePlayFlags(confirmFlagList);
            confirmFlagList.Clear();
        }
    }

    /// <summary>
    /// When confirm flag clicked, this function will be called.
    /// </summary>
    public virtual IEnumerator onConfirmPoint(Vector3 placeOn)
    {
        GamePlayManager gm = GamePlayManager.instance;
        // The UI stays held through the whole sequence (ultimate animation, leader-skill event,
        // implement effect, dead flow, leader bookkeeping) and is released only at the end.
        gm.holdUI();

        // play ultimateAnimation in actionOnPoint
        if (_isUltimate)
        {
            // This wait runs on the component's own coroutine host, while the later steps run on
            // the GamePlayManager's.
            yield return StartCoroutine(gm.uiController.ultimateController.
                playUltimateAnimation(_chessman.ultimateName, _chessman.camp));
        }

        // skill event
        if (_implement.isSkillAction())
        {
            // isSkillAction is true only for a proactive action of a Leader chessman; the event
            // data carries the chessman and this action.
            Hashtable skillEventData = gm.eventCenter.defaultData(ChessmanComponent.Type.OnLeaderSkill);
            skillEventData["chessman"] = _chessman;
            skillEventData["actionAddon"] = this;
            yield return gm.StartCoroutine(gm.eventCenter.startEvent(
                ChessmanComponent.Type.OnLeaderSkill, _chessman, skillEventData));
        }

        // impSkill
        yield return gm.StartCoroutine(_implement.onConfirmPoint(placeOn));

        // run dead flow
        yield return gm.StartCoroutine(gm.deadFlow.runDeadFlow());

        // skill cd
        if (_chessman.type == Chessman.ChessmanType.Leader && (int)_chessman.camp == (int)DCPlayer.Camp.Hero)
        {
            // Only a Leader of the Hero camp is reported to gm.hero, after its effect and the dead
            // flow have finished.
            gm.hero.didPlayedLeader(_chessman);
        }

        gm.releaseUI();
    }

    /// <summary>
    /// Get the valid points to perform this action.
    /// </summary>
    public List<Vector3> getValidPoints()
    {
        return _implement.getValidPoints();
    }

// MARK: - step handler

    /// <summary>
    /// Enter hand step.
    /// </summary>
    protected virtual void enterHandStep()
    {
        GamePlayManager gm = GamePlayManager.instance;

        // If the action cannot be played, or can be played but has no valid point, the step chain
        // is broken and a dialog gives the reason; otherwise one enable flag goes on each valid
        // point.
        if (canPlay())
        {
            List<Vector3> validPoints = _implement.getValidPoints();

            if (validPoints == null || validPoints.Count == 0)
            {
                gm.stepController.breakSteps();
                showCannotPlayDialog(gm);
                return;
            }

            int count = validPoints.Count;
            // Exactly count flags are requested, and the loop walks them in step with validPoints,
            // so flag i marks point i.
            enableFlagList = gm.prefabCenter.getGamePlayFlags(count, GamePlayFlag.Style.Enable);
            for (int i = 0; i < count; i++)
            {
                GamePlayFlag flag = enableFlagList[i];
                flag.point = validPoints[i];
                flag.transform.localPosition = gm.bf.pointToLocalPosition(validPoints[i]);

                // Each flag gets its own UEHEnableFlag bound to this action.
                UEHEnableFlag e = new UEHEnableFlag();
                e.init(this);
                flag.setHandler(e);
            }
        }
        else
        {
            gm.stepController.breakSteps();
            showCannotPlayDialog(gm);
        }
    }

    /// <summary>
    /// Leave hand step.
    /// </summary>
    protected virtual void leaveHandStep(Step nextStep)
    {
        GamePlayManager gm = GamePlayManager.instance;
        // Hides the enable flags without clearing the list; onQuitStep is what empties it.
        gm.prefabCenter.hideGamePlayFlags(enableFlagList);
    }

    /// <summary>
    /// Enter validPoint step.
    /// </summary>
    protected void enterValidPointStep(StepValidPoint step)
    {
        // Flags for this step are laid out around the point chosen in the previous step.
        Vector3 fromPoint = step.getPoint();

        // specialTip
        ISpecialTipAddon specialTipAddon = null;
        if (checkSpecialTipOnValidStep())
        {
            // Takes the first addon that implements ISpecialTipAddon and ignores any later ones;
            // subclasses can switch this search off through checkSpecialTipOnValidStep.
            List<IAddon> addons = _chessman.getAllAddons();
            if (addons != null && addons.Count > 0)
            {
                for (int i = 0; i < addons.Count; i++)
                {
                    if (addons[i] is ISpecialTipAddon)
                    {
                        specialTipAddon = addons[i] as ISpecialTipAddon;
                        break;
                    }
                }
            }
        }

        // actionArea
        List<Vector3> actionArea = null;

        // check if this action can show specialTip
        if (specialTipAddon != null)
        {
            // get specialTips
            actionArea = getTipPoints(specialTipAddon, fromPoint);
        }

        // Three outcomes: tip points other than fromPoint are shown as Special flags; a tip list
        // that is empty or holds only fromPoint falls back to the implement's action area; no
        // addon, or a null tip list, also shows the action area. E.g. tips [A, fromPoint] leave
        // [A] and one Special flag.
        if (actionArea != null)
        {
            // Remove deletes only the first entry equal to fromPoint, and it changes the list the
            // addon returned.
            actionArea.Remove(fromPoint);

            // show flags
            if (actionArea.Count > 0)
            {
                showActionFlagsWithAnimation(actionArea, fromPoint, ref specialFlagList,
                    GamePlayFlag.Style.Special);
            }
            else
            {
                actionArea = _implement.getActionArea(fromPoint);
                showActionFlagsWithAnimation(actionArea, fromPoint, ref actionFlagList,
                    GamePlayFlag.Style.Action);
            }
        }
        else
        {
            actionArea = _implement.getActionArea(fromPoint);
            showActionFlagsWithAnimation(actionArea, fromPoint, ref actionFlagList,
                GamePlayFlag.Style.Action);
        }

        // The confirm flag always sits on fromPoint itself, whichever flag set was shown.
        showConfirmFlag(fromPoint);
    }

    /// <summary>
    /// Checks if is there special tip in the valid step.
    /// </summary>
    protected virtual bool checkSpecialTipOnValidStep()
    {
        // Subclasses return false to skip the special tip lookup.
        return true;
    }

    /// <summary>
    /// Gets the tip points.
    /// </summary>
    protected virtual List<Vector3> getTipPoints(ISpecialTipAddon addon, Vector3 fromPoint)
    {
        // Passes null as the second argument; subclasses can override this to supply their own
        // points.
        return addon.getTipPoints(fromPoint, null);
    }

    /// <summary>
    /// Leave validPoint step.
    /// </summary>
    protected void leaveValidPointStep()
    {
        GamePlayManager gm = GamePlayManager.instance;
        gm.prefabCenter.hideGamePlayFlags(actionFlagList);
        // The confirm flag is not hidden here; enterConfirmPointStep animates it and hides it
        // itself.
        gm.prefabCenter.hideGamePlayFlags(specialFlagList);
    }

    /// <summary>
    /// Enter confirmPoint step.
    /// </summary>
    protected void enterConfirmPointStep(StepConfirmPoint step)
    {
        GamePlayManager gm = GamePlayManager.instance;
        float time = 0.2f;
        GamePlayFlag flag = confirmFlagList[0];
        // The flag is taken out of confirmFlagList before animating, so an onQuitStep during the
        // tween would not hide it; the finish callback puts it back and then hides it.
        confirmFlagList.Clear();

        // animation
        flag.GetComponent<Collider>().enabled = false;
        // Over 0.2 seconds the flag grows to twice its size and fades out, with its collider off
        // so it cannot be clicked again; the TweenSet tracks only the scale tween, whose end fires
        // the callback.
        TweenScale ts = TweenScale.Begin(flag.gameObject, time, Vector3.one * 2f);
        TweenAlpha.Begin(flag.gameObject, time, 0.0f);
        TweenSet tweenSet = TweenSet.create();
        tweenSet.addTween(ts);
        tweenSet.onFinished += delegate()
        {
            flag.GetComponent<Collider>().enabled = true;
            confirmFlagList.Add(flag);
            gm.prefabCenter.hideGamePlayFlags(confirmFlagList);
        };

        // The confirm coroutine runs on the GamePlayManager rather than on this component and is
        // started before the step chain is broken.
        gm.StartCoroutine(onConfirmPoint(flag.point));
        gm.stepController.breakSteps();
    }

    /// <summary>
    /// Leave confirmPoint step.
    /// </summary>
    protected void leaveConfirmPointStep()
    {

    }

    protected void showCannotPlayDialog(GamePlayManager gm)
    {
        string description = _chessman.cm.getCannotDoActionDesc();
        // The chessman's own reason comes first; the implement's text is used only when that is
        // null or empty.
        if (string.IsNullOrEmpty(description))
        {
            description = _implement.descriptionForCannotPlayDialog();
        }

        showCannotPlayDialog(gm, description);
    }

    protected void showCannotPlayDialog(GamePlayManager gm, string description)
    {
        List<ButtonInfo> buttons = new List<ButtonInfo>();
        // The dialog offers a single OK button that closes it.
        buttons.Add(gm.uiController.dialogController.okThenCloseButton(null));
        gm.uiController.dialogController.showSmallDialog(description, buttons, false);
    }

    protected void showActionFlagsWithAnimation(List<Vector3> actionArea, Vector3 fromPoint,
        ref List<GamePlayFlag> flags, GamePlayFlag.Style style)
    {
        // A null or empty area shows nothing and leaves the ref list as it was.
        if (actionArea == null || actionArea.Count == 0)
        {
            return;
        }

        GamePlayManager gm = GamePlayManager.instance;
        // Replaces the caller's list through the ref parameter, which is how enterValidPointStep
        // fills actionFlagList or specialFlagList.
        flags = gm.prefabCenter.getGamePlayFlags(actionArea.Count, style);

        // flags is walked in step with actionArea, so each flag animates from fromPoint out to its
        // own area point.
        for (int i = 0, count = flags.Count; i < count; i++)
        {
            GamePlayFlag actionFlag = flags[i];
            actionFlag.point = actionArea[i];
            gm.uiController.showActionFlag(actionFlag.gameObject, gm.bf.pointToLocalPosition(fromPoint),
                gm.bf.pointToLocalPosition(actionArea[i]));
        }
    }

    protected void showConfirmFlag(Vector3 fromPoint)
    {
        GamePlayManager gm = GamePlayManager.instance;

        // show confirmFlag
        confirmFlagList = gm.prefabCenter.getGamePlayFlags(1, GamePlayFlag.Style.Confirm);
        // Exactly one confirm flag is requested, and the confirm step later reads it at index 0.
        confirmFlagList[0].point = fromPoint;
        confirmFlagList[0].transform.localPosition = gm.bf.pointToLocalPosition(fromPoint);

        UEHConfirmFlag h = new UEHConfirmFlag();
        h.init(this);
        confirmFlagList[0].setHandler(h);
    }
}
