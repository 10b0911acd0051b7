/*
 * A floating dialog trigger for smelting quality. It sets the dialog size and places the dialog at
 * a fixed local position whatever the touch point. Its text holds the current quality percent when
 * the current page is the smelt page, and is cleared otherwise.
 */
using UnityEngine;

public class QualityCollider : DCFloatingDialogCollider {
	public override void setupStyle() {
		floatingDialog.setSize(DCFloatingDialog.Size.SmeltQuality);
	}

	public override void updateInfo() {
		var pageSmelt = LobbyManager.instance.getCurrentPage() as PageSmelt;
		if (pageSmelt == null) {
			floatingDialog.setText(null);
		} else {
			DCLocalization ctxLocalization = DCLocalization.instance;
			string pointBuf = ctxLocalization.Get("lbl_smelt_detail_info");
			var currentPercent = pageSmelt.qualityBar.getCurrentPercent();
			// Uses one decimal place, so 72.46 shows as 72.5.
			pointBuf = pointBuf.Replace("{percent}", currentPercent.ToString("0.0"));
			floatingDialog.setText(pointBuf);
		}
	}

	public override void setupPosition(Vector3 lastWorldPosition) {
		floatingDialog.transform.localPosition = new Vector3(-125, 180f);
	}
}
