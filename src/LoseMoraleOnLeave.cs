/*
 * Lowers its own camp's morale when its chessman leaves the battlefield. onAddToChessman reads
 * loseScore and showDescription. A LeaveBattlefield event sent by this chessman runs
 * showMoraleEffect, which animates a morale sprite and subtracts loseScore from the camp's campHp
 * once the animation reports done. The manager then checks camp hp. The component cannot be
 * dispelled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class LoseMoraleOnLeave : ChessmanComponent, ILeaveBattlefield {

	// 离开战场时降低的士气
	private float loseScore = 1f;

    // Show文字描述
    private bool showDescription = true;

	#region base
	public LoseMoraleOnLeave():base() {}

    public override bool canBeDispelled() {
        return false;
    }

    // battleinfo标题文字
    public override string getBattleTitle() {
        // With showDescription false, the title, the description and the icon all return null.
        if (showDescription) {
            return DCLocalization.instance.Get("battleinfo_lose_hp_when_leave_title").Replace("{num}", loseScore.ToString());
        }
        return null;
    }
	
    // battleinfo说明文字
    public override string getBattleDescription() {
        if (showDescription) {
            DCLocalization loc = DCLocalization.instance;
            return loc.Get("battleinfo_lose_hp_when_leave_desc").Replace("{num}", loseScore.ToString()) +
                    loc.Get("battleinfo_no_dispel");
        }
        return null;
    }

    // 显示在头像上的图标名称
    public override string getAddonIconName() {
        if (showDescription) {
            return "state lose morale";
        }
        return null;
    }

    public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender) {
        base.onAddToChessman(chessman, data, sender);
        
        // data must be a ChessmanComponentData; otherwise cData is null and reading param throws.
        ChessmanComponentData cData = data as ChessmanComponentData;
        Dictionary<string, string> param = cData.param;
        if (param != null) {
            // ------------ inflate the parameters
            // 降低士气的程度
            if (param.ContainsKey("loseScore")) {
                float tScore = float.Parse(param["loseScore"]);
                // Zero or negative scores fall back to 1 with a warning; for example, "-2" becomes
                // 1.
                if (tScore <= 0) {
                    Debug.LogWarning("[LoseMoraleOnLeave][onAdd] Lose score must larger than 0");
                    tScore = 1f;
                }
                loseScore = tScore; 
            }

            if (param.ContainsKey("showDescription")) {
                showDescription = bool.Parse(param["showDescription"]);
            }
		}
    }
	
	public override IEnumerator onReceiveEvent(GPEvent e) {
		if ((e.sender as Chessman) != this._chessman) {
			yield break;
		}
		
		GamePlayManager gm = GamePlayManager.instance;

		yield return gm.StartCoroutine(showMoraleEffect(gm));
	}
	
	protected override void _activate() {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.register(Type.LeaveBattlefield, this);
	}
	
	protected override void _deactivate() {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.unregister(Type.LeaveBattlefield, this);
	}
	#endregion

	// 表示減分的effect
	IEnumerator showMoraleEffect(GamePlayManager gm) {
		MoraleData effectMd = new MoraleData();
		effectMd.fromPoint = this._chessman.point;
		effectMd.hitHp = loseScore;
		// A Dungeon chessman hits the Dungeon camp with the "e3" sprite; every other camp is
		// treated as Hero with "p3".
		if (_chessman.camp == DCPlayer.Camp.Dungeon) {
			effectMd.spriteStyle = "e3";
			effectMd.targetCamp = DCPlayer.Camp.Dungeon;
		} else {
			effectMd.spriteStyle = "p3";
			effectMd.targetCamp = DCPlayer.Camp.Hero;
		}

		bool done = false;
		GameObject effect = gm.prefabCenter.getMoraleEffect(effectMd);
		gm.uiController.animateMoraleEffect(gm, effectMd, effect, 0, 0, 
			delegate(int val) {
				done = true;
			}
		);
		
		// Polls once per frame until the animation callback sets done, so campHp changes only
		// after the animation ends.
		do {
			yield return null;
		} while (!done);
		// With campHp 10 and loseScore 1 the camp is left at 9; checkCampHp runs after a 0.2
		// second pause.
		gm.getPlayer(effectMd.targetCamp).campHp -= effectMd.hitHp;
		yield return new WaitForSeconds(0.2f);
		
		gm.checkCampHp();
	}
}
