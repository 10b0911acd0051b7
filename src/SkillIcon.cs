/*
 * Configures a skill icon widget. The first changeLayout call assigns atlases and draw depths.
 * Every call then sets the border for the skill type, the icon sprite, the SP cost display and the
 * event handler.
 */
using UnityEngine;

public class SkillIcon : DCBase {

	public enum SkillType {
		Proactive = 0,
		Passive = 1,
		Disabled = 2,
	}

	public UISprite background;
	public UISprite skillIcon;
	public UISprite border;
	public UISprite spIcon;
	public UILabel spLabel;
	public DCUIEventHandler eventHandler;

	bool _isInit;

	void init () {
		UIAtlas atlas = ResourceLoader.instance.getAtlas("Atlas/Common/common atlas");

		background.atlas = atlas;
		// The depths stack as background 51, icon 52, SP label 54 and border 55, so the border
		// draws over the icon.
		background.depth = 51;

		skillIcon.atlas = ResourceLoader.instance.getAtlas("Atlas/ComponentIcon/component atlas");
		skillIcon.depth = 52;

		border.atlas = atlas;
		border.depth = 55;

		spLabel.depth = 54;
	}

	public void changeLayout (SkillType type, string spriteName, int sp, IUIEventHandler handler) {
		if (!_isInit) {
			init();
			_isInit = true;
		}

		switch (type) {
		case SkillType.Proactive:
			border.spriteName = "skill border";
			GetComponent<UIButtonScale>().enabled = true;
			break;
		case SkillType.Passive:
			border.spriteName = "skill passive border";
			GetComponent<UIButtonScale>().enabled = false;
			break;
		// Disabled and any unlisted value share the disabled border, with press scaling turned
		// off.
		case SkillType.Disabled:
		default:
			border.spriteName = "skill disabled border";
			GetComponent<UIButtonScale>().enabled = false;
			break;
		}
		border.MakePixelPerfect();


		if (spriteName == null || spriteName.Length == 0) {
			skillIcon.spriteName = "action fireball";
		} else {
			skillIcon.spriteName = spriteName;
		}
		skillIcon.MakePixelPerfect();

		// A negative sp hides both the cost icon and the label. Zero still shows "0".
		if (sp < 0) {
			spIcon.enabled = false;
			spLabel.enabled = false;
		} else {
			spLabel.text = sp.ToString();
			spIcon.enabled = true;
			spLabel.enabled = true;
		}

		eventHandler.setHandler(handler);
	}

}
