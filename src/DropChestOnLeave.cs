/*
 * Reveals a special dungeon chest when its chessman leaves the battlefield. The chest id comes
 * from the "chestId" parameter when the component is added. On a LeaveBattlefield event sent by
 * this chessman, the first special chest with that id that is not yet got and is still
 * "not_showed" is passed to the chest controller at the chessman's cell.
 */
using UnityEngine;
using System.Collections;
using System;

public class DropChestOnLeave : ChessmanComponent, ILeaveBattlefield {
	
	// chestId
	string specialId = null;
	
	#region base
	public DropChestOnLeave():base() {}
	
	public override string getAddonIconName() {
		// 无图标
		return null;
	}

	public override string getBattleTitle() {
		// 死脚本无battleinfo
		return null;
	}
	
	public override string getBattleDescription() {
		// 死脚本无battleinfo
		return null;
	}

    public override bool canBeDispelled() {
        return false;
    }

    public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender) {
        base.onAddToChessman(chessman, data, sender);

        // 宝箱番号
        if (_componentData.param != null && _componentData.param.ContainsKey("chestId")) {
            specialId = _componentData.param["chestId"];
        }
    }
	
	public override IEnumerator onReceiveEvent(GPEvent e) {
		// Every LeaveBattlefield event reaches this listener, so events sent by other chessmen are
		// ignored here.
		if ((e.sender as Chessman) != this._chessman) {
			yield break;
		}

		GamePlayManager gm = GamePlayManager.instance;
		if (gm.dungeonData.specialChest != null) {
			DungeonData.ChestData chestData = null;
			for (int i=0; i<gm.dungeonData.specialChest.Length; i++) {
				chestData = gm.dungeonData.specialChest[i];
				if (chestData.chestId == this.specialId && !chestData.got && chestData.state == "not_showed") {
					// The chest coroutine is started on the manager, so its run belongs to the
					// manager rather than to this component.
					yield return gm.StartCoroutine(gm.bf.chestController.getSpecialChest(chestData, _chessman.point));
					yield break;
				}
			}
		}

		yield return null;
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
}
