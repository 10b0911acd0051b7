/*
 * Shows one board flag whose sprite and draw depth follow its style, and forwards its UI input
 * through eventProxy to the handler given to setHandler.
 */
using UnityEngine;
using Quaritix;

public class GamePlayFlag : DCBase {
	public enum Style {
		Enable,
		Action,
		Confirm,
		Sacrifice,
		SacrificeSelected,
		Special,
		Select,
	};
	public UISprite sprite;
	public DCUIEventHandler eventProxy;
	public Vector3 point;
	
	private Style _style;
	public Style style { 
		get {
			return _style;
		}
		set {
			_style = value;
			changeStyle(_style);
		}
	}
	
	private void changeStyle(Style style) {
		// Depth goes back to 50 first so the +1 for Confirm, Special and Select never builds up
		// across changes; those three draw above the rest. Enable takes the default branch.
		sprite.depth = 50;
		switch(style) {
		case Style.Action:
			sprite.spriteName = "action flag";
			break;
		case Style.Confirm:
			sprite.spriteName = "confirm flag";
			sprite.depth += 1;
			break;
		case Style.Sacrifice:
			sprite.spriteName = "unselect flag";
			break;
		case Style.SacrificeSelected:
			sprite.spriteName = "selected flag";
			break;
		case Style.Special:
			sprite.spriteName = "special flag";
			sprite.depth += 1;
			break;
		case Style.Select:
			sprite.spriteName = "enable flag";
			sprite.depth += 1;
			break;
		default:
			sprite.spriteName = "enable flag";
			break;
		}
	}
	
	public void setHandler (IUIEventHandler handler) {
		eventProxy.setHandler(handler);
	}
}
