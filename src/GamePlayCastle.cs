/*
 * A castle tile that awards keep scores to the camp of the chessman standing on it and reports
 * lose scores once the camp it recorded has left. init copies the scores, point and style;
 * setStyle picks a castle sprite or, for None, disables sprite, widget and collider. taken raises
 * the tile's depth and plays the take castle animation forwards, while release plays it backwards
 * and then restores the depth. saveHolderCamp has to record a holder before getLoseScore can
 * report anything.
 */
using UnityEngine;
using System.Collections;

public class GamePlayCastle : DCBase
{
	public	enum Style
	{
		None,
		Castle0,
		Castle1,
		Castle2,
		Castle3
	}
	
	public DCUIEventHandler eventHandler;
	public UIWidget widget;
	public UISprite sprite;
	public float heroKeepScore;
	public float heroLoseScore;
	public float dungeonKeepScore;
	public float dungeonLoseScore;
	public Vector3 point;
	public Chessman takenBy;
	
	private Style _style;
	private bool _hasHolder;
	private DCPlayer.Camp _holderCamp;
	
	/// <summary>
	/// Fills only the hero and dungeon keep score placeholders in the localized castle_info text.
	/// </summary>
	public string getInfo()
	{
	    DCLocalization localization = DCLocalization.instance;
	    string result;
	    result = localization.Get("castle_info");
	    result = result.Replace("{heroKeepScore}", heroKeepScore.ToString());
        result = result.Replace("{dungeonKeepScore}", dungeonKeepScore.ToString());
        return result;
	}

	public void resetDepth()
	{
		widget.depth = sprite.depth = 0;
	}
	
	public void movingDepth()
	{
		widget.depth = sprite.depth = 18;
	}
	
	public void takenDepth()
	{
		widget.depth = sprite.depth = 18;
	}
	
	public void taken(Chessman takingChessman)
	{
		if (takenBy != takingChessman)
		{
			takenBy = takingChessman;

			// Style None shows no sprite, so depth and animation are left untouched.
			if (_style != Style.None)
			{
				takenDepth();
				
				// Stopping and resetting speed to 1 undoes the reverse playback coRelease sets up
				// before cross-fading forwards.
				sprite.GetComponent<Animation>().Stop();
				sprite.GetComponent<Animation>()["take castle"].speed = 1;
				sprite.GetComponent<Animation>().CrossFade("take castle");
			}
		}
	}

	public void release()
	{
		takenBy = null;

		if (_style != Style.None)
		{
			StartCoroutine(coRelease());
		}
	}
	
	public void init(CastleData data)
	{
		this.init(data.heroKeepScore, data.heroLoseScore, data.dungeonKeepScore, data.dungeonLoseScore, data.style, data.point); 
	}
	
	public void saveHolderCamp()
	{
		if (takenBy != null)
		{
			_hasHolder = true;
			_holderCamp = takenBy.camp;
		}
		else
		{
			_hasHolder = false;
		}
	}
	
	/// <summary>
	/// Only a Hero holder scores, with the holder's condition manager turning the base
	/// heroKeepScore into the result; any other holder or an empty castle gives 0.
	/// </summary>
	public float getHeroKeepScore()
	{
		if (takenBy != null && takenBy.camp == DCPlayer.Camp.Hero)
		{
			return takenBy.cm.getKeepScore(this.heroKeepScore);
		}
		
		return 0;
	}
	
	public float getDungeonKeepScore()
	{
		if (takenBy != null && takenBy.camp == DCPlayer.Camp.Dungeon)
		{
			return takenBy.cm.getKeepScore(this.dungeonKeepScore);
		}
		
		return 0;
	}
	
	/// <summary>
	/// Null when no holder was saved or the saved camp still holds the castle; otherwise
	/// {heroLoseScore, 0} if the saved holder was Hero, else {0, dungeonLoseScore}. Example: saved
	/// Hero, now taken by Dungeon, gives {heroLoseScore, 0}.
	/// </summary>
	public float[] getLoseScore()
	{
		if (!_hasHolder)
		{
			return null;
		}
		
		if (takenBy != null && takenBy.camp == _holderCamp)
		{
			return null;
		}
		
		float[] result = new float[2];
		if (_holderCamp == DCPlayer.Camp.Hero)
		{
			result[0] = this.heroLoseScore;
			result[1] = 0;
		}
		else
		{
			result[0] = 0;
			result[1] = this.dungeonLoseScore;
		}
		
		return result;
	}
	
	public void init(float hKeepScore, float hLoseScore, float dKeepScore, float dLoseScore, Style style, Vector3 p)
	{
		sprite.gameObject.placeIn(transform, Vector3.zero);
		
		heroKeepScore = hKeepScore;
		heroLoseScore = hLoseScore;
		
		dungeonKeepScore = dKeepScore;
		dungeonLoseScore = dLoseScore;
		
		point = p;
		
		setStyle(style);
		// Applied after setStyle so the tile starts at depth 0 whatever style it has.
		resetDepth();
		eventHandler.setHandler(new UEHTerrain());
	}
	
	public void setStyle(Style style)
	{
		switch (style)
		{
		case Style.Castle0:
			sprite.spriteName = "castle 0";
			sprite.enabled = true;
			widget.enabled = true;
			GetComponent<BoxCollider>().enabled = true;
			break;
			
		case Style.Castle1:
			sprite.spriteName = "castle 1";
			sprite.enabled = true;
			widget.enabled = true;
			GetComponent<BoxCollider>().enabled = true;
			break;
			
		case Style.Castle2:
			sprite.spriteName = "castle 2";
			sprite.enabled = true;
			widget.enabled = true;
			GetComponent<BoxCollider>().enabled = true;
			break;
		
		case Style.Castle3:
			sprite.spriteName = "castle 3";
			sprite.enabled = true;
			widget.enabled = true;
			GetComponent<BoxCollider>().enabled = true;
			break;
			
		case Style.None:
		default:
			sprite.spriteName = string.Empty;
			sprite.enabled = false;
			widget.enabled = false;
			GetComponent<BoxCollider>().enabled = false;
			break;
		}
		
		_style = style;
	}
	
	public Style getStyle()
	{
		return _style;
	}
	
	/// <summary>
	/// Plays take castle in reverse from its last frame, waits for it to finish, then drops the
	/// depth back to 0.
	/// </summary>
	private IEnumerator coRelease()
	{
		sprite.GetComponent<Animation>()["take castle"].time = sprite.GetComponent<Animation>()["take castle"].length;
		sprite.GetComponent<Animation>()["take castle"].speed = -1;
		sprite.GetComponent<Animation>().Play("take castle");
		yield return waitForAnimation(sprite.GetComponent<Animation>());

		resetDepth();
	}
}
