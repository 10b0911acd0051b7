/*
 * UI widget that draws a chessman from its data, with sprite, overlay, border, power and hp
 * labels, mask, mask label and favourite icon. useData stores the data and fills in the visuals,
 * and the layout methods handle showing, hiding and sizing. The two icon modes replace the data
 * with fixed artwork. setLabels queues text and colour pairs and joins a shared TweenAlphaTogether
 * group. That group then calls onIndexChanged to switch the mask label between entries, and
 * clearLabel leaves the group and empties the queue.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/**
 * 界面上显示的棋子对象,暂时是基于方盒套娃理论设计的。
 */
public class DisplayChessman : DCBase, IChessmanLayout, ITweenGroup
{
	public DCUIEventHandler uiEventHandler;
	public UISprite sprite;
	public UISprite spriteOverlay;
	public UISprite border;
	public UILabel powerLabel;
	public UILabel hpLabel;
	
	public UISprite mask;
	public UILabel maskLabel;
	
	public UISprite favorIcon;

	private BoxData.ChessData _chessData;
	private ChessmanData _chessmanData;
	private bool _applyFavor;

	/// <summary>
	/// Instantiates the prefab under the parent with zero local position and unit scale, then fills
	/// it through useData with the favourite icon off.
	/// </summary>
	public static DisplayChessman createDisplayChessman(ChessmanData chessmanData, BoxData.ChessData chessData, Transform parent)
	{
		GameObject prefab = ResourceLoader.instance.getPrefab("Display Chessman");
		GameObject cs = GameObject.Instantiate(prefab) as GameObject;
		cs.transform.parent = parent;
		cs.transform.localPosition = Vector3.zero;
		cs.transform.localScale = Vector3.one;
		DisplayChessman displayChessman = cs.GetComponent<DisplayChessman>();
		displayChessman.useData(chessmanData, chessData);
		return displayChessman;
	}

	#region API

	/*
	 * 给teamIndexs代表的棋子添加一个："编队中"的标签。
	 */
	public static string getInUseStringByTeam(List<int> teamIndexs)
	{
		// A null or empty list returns null rather than an empty string.
		if (teamIndexs == null || teamIndexs.Count == 0)
		{
			return null;
		}

		DCLocalization localization = DCLocalization.instance;
		string format = localization.Get("lbl_in_team_format");
		
		string[] arr = new string[teamIndexs.Count];
		string temp = null;
		for (int i = 0; i < teamIndexs.Count; i++)
		{
			// Team indexes are shown 1-based, so index 0 fills "{num}" with "1".
			temp = format.Replace("{num}", (teamIndexs[i] + 1).ToString());
			// Only the fourth entry gets a leading line break, so indexes [0,1,2,3,4] give three
			// labels on the first line and two on the second.
			if (i == 3)
			{
				arr[i] = "\n" + temp;
			}
			else
			{
				arr[i] = temp;
			}
		}
		
		// The parts are concatenated with no separator.
		return string.Join(string.Empty, arr);
	}

	/**
	 * 用“新手教程头像”替代棋子。
	 */
	public void useTutorialGuide()
	{
		// Clearing the stored data makes getChessmanData and getChessData return null while the
		// tutorial artwork is shown.
		_chessmanData = null;
		_chessData = null;
		_applyFavor = false;

		ResourceLoader resourceLoader = ResourceLoader.instance;
		sprite.atlas = resourceLoader.getAtlas("Atlas/Common/common atlas");
		sprite.spriteName = "tutorial avatar";
		NGUITools.SetActiveSelf(gameObject, true);
		sprite.enabled = true;
		spriteOverlay.enabled = false;
		border.enabled = true;
		border.spriteName = "border Hero Leader";
		powerLabel.enabled = false;
		hpLabel.enabled = false;
		hasMask = false;
		clearLabel();
		favorIcon.enabled = false;
	}

	public void useQuaritixIcon()
	{
		_chessmanData = null;
		_chessData = null;
		_applyFavor = false;
		
		ResourceLoader resourceLoader = ResourceLoader.instance;
		sprite.atlas = resourceLoader.getAtlas("Atlas/Lobby/lobby atlas");
		sprite.spriteName = "quaritix avatar";
		NGUITools.SetActiveSelf(gameObject, true);
		sprite.enabled = true;
		spriteOverlay.enabled = false;
		border.enabled = true;
		border.spriteName = "border message";
		powerLabel.enabled = false;
		hpLabel.enabled = false;
		hasMask = false;
		clearLabel();
		favorIcon.enabled = false;
	}

	public void useData(ChessmanData chessmanData, BoxData.ChessData chessData)
	{
		useData(chessmanData, chessData, false);
	}

	public void useData(ChessmanData chessmanData, BoxData.ChessData chessData, bool applyFavor)
	{
		_chessmanData = chessmanData;
		_chessData = chessData;
		_applyFavor = applyFavor;
		// Null data is stored but leaves every visual unchanged, so the previous artwork stays on
		// screen.
		if (_chessmanData == null)
		{
			return;
		}
		
		ResourceLoader resourceLoader = ResourceLoader.instance;
		
		sprite.atlas = resourceLoader.getChessmanAtlas(_chessmanData.atlasName);
		sprite.spriteName = _chessmanData.sprite;
		if (string.IsNullOrEmpty(_chessmanData.spriteOverlay))
		{
			spriteOverlay.spriteName = null;
		} else 
		{
			spriteOverlay.spriteName = "overlay " + _chessmanData.spriteOverlay;
		}
		
		powerLabel.text = _chessmanData.power.ToString();
		// For a Leader the hp label shows maxSp instead of hp.
		if (_chessmanData.type == Chessman.ChessmanType.Leader)
		{
			hpLabel.text = _chessmanData.maxSp.ToString();
		}
		else
		{
			hpLabel.text = _chessmanData.hp.ToString();
		}
		
		// The favourite icon appears only when favouring was requested, box data exists and it is
		// marked favorite.
		if (applyFavor && chessData != null && chessData.favorite)
		{
			favorIcon.enabled = true;
		}
		else
		{
			favorIcon.enabled = false;
		}
	}
	
	public ChessmanData getChessmanData()
	{
		return _chessmanData;
	}
	
	public BoxData.ChessData getChessData()
	{
		return _chessData;
	}
		
	public void setBaseDepth(int baseDepth)
	{
		// Fixes the stacking order from sprite up to favourite icon; with baseDepth 10 the depths
		// run from 11 for the sprite to 18 for the icon.
		sprite.depth = baseDepth + 1;
		spriteOverlay.depth = baseDepth + 2;
		border.depth = baseDepth + 3;
		powerLabel.depth = hpLabel.depth = baseDepth + 5;
		
		mask.depth = baseDepth + 6;
		maskLabel.depth = baseDepth + 7;
		
		favorIcon.depth = baseDepth + 8;
	}
	
	#endregion
	
	
	#region IChessmanLayout implementation

	public void handLayout()
	{
		NGUITools.SetActiveSelf(gameObject, true);
		sprite.enabled = true;
		spriteOverlay.enabled = true;
		border.enabled = true;
		
		// Reads the stored data's type, so useData must have been given non-null data before this
		// runs.
		if (_chessmanData.type == Chessman.ChessmanType.Leader)
		{
			border.spriteName = "border Hero Leader";
			powerLabel.enabled = false;
			hpLabel.enabled = false;
		}
		else
		{
			border.spriteName = "border Hero Unit power hp";
			powerLabel.enabled = true;
			hpLabel.enabled = true;
		}
		
		hasMask = false;
		clearLabel();

		// Uses the same three-part favourite test as useData, with the stored values.
		if (_applyFavor && _chessData != null && _chessData.favorite)
		{
			favorIcon.enabled = true;
		}
		else
		{
			favorIcon.enabled = false;
		}
	}

	public bool hasMask
	{
		set
		{
			mask.enabled = value;
		}
		get
		{
			return mask.enabled;
		}
	}

	public void hiddenLayout()
	{
		sprite.enabled = false;
		spriteOverlay.enabled = false;
		border.enabled = false;
		hpLabel.enabled = false;
		powerLabel.enabled = false;
		
		hasMask = false;
		clearLabel();
		
		favorIcon.enabled = false;
		
		// The game object is deactivated after every part has been disabled.
		NGUITools.SetActiveSelf(gameObject, false);
	}

	public void resizeDefault()
	{
		// Arguments are the box size, the power label position, the hp label position, the value
		// font size and the mask label font size.
		resize(128, -39, -40, 43, -40, 30, 24);
	}
	
	public void resize64()
	{
		resize(64, -20, -21, 22, -21, 15, 15);
	}
	
	public void resize88()
	{
		resize(88, -27, -28, 30, -28, 20, 20);
	}

	#endregion

	#region 额外的提示标签

	public void setLabel(string label, Color color)
	{
		stopLabelTweening();
		
		maskLabel.text = label;
		maskLabel.color = color;
		maskLabel.enabled = true;
	}

	private List<string> labelList;
	private List<Color> labelColorList;
	/// <summary>
	/// Arguments come in string and Color pairs; setLabels("A", c1, "B", c2) appends two entries to
	/// the existing queue rather than replacing it.
	/// </summary>
	public void setLabels(params object[] list)
	{
		if (labelList == null)
		{
			labelList = new List<string>();
		}
		if (labelColorList == null)
		{
			labelColorList = new List<Color>();
		}
		for (int i = 0; i < list.Length; i += 2)
		{
			labelList.Add(list[i] as string);
			labelColorList.Add((Color)list[i + 1]);
		}

		maskLabel.enabled = true;
		// Joining the group leaves onIndexChanged to set the label's text and colour.
		TweenAlphaTogether.addToGroup("display chessman label", this);
	}

	public void clearLabel()
	{
		// Leaves the tween group before hiding the label and emptying both lists.
		stopLabelTweening();
		
		maskLabel.enabled = false;
		if (labelList != null)
		{
			labelList.Clear();
		}
		if (labelColorList != null)
		{
			labelColorList.Clear();
		}
	}
	#endregion

	private void resize(int size, int leftX, int leftY, int rightX, int rightY, int fontSize, int maskFontSize)
	{
		GetComponent<BoxCollider>().size = new Vector3(size, size);
		// Sizes 64 and 88 get their own sprite and icon sizes, and any other value uses the 128
		// layout; overlay, border and mask always take the full size.
		switch(size)
		{
		case 64:
			sprite.height = sprite.width = 56;
			favorIcon.height = favorIcon.width = 32;
			break;
		case 88:
			sprite.height = sprite.width = 78;
			favorIcon.height = favorIcon.width = 44;
			break;
		case 128:
		default:
			sprite.height = sprite.width = 115;
			favorIcon.height = favorIcon.width = 64;
			break;
		}
		spriteOverlay.height = spriteOverlay.width = size;
		border.height = border.width = size;
		mask.height = mask.width = size;
		
		powerLabel.fontSize = fontSize;
		hpLabel.fontSize = fontSize;
		maskLabel.fontSize = maskFontSize;
		
		powerLabel.transform.localPosition = new Vector3(leftX, leftY);
		hpLabel.transform.localPosition = new Vector3(rightX, rightY);
	}
	

	private void stopLabelTweening()
	{
		TweenAlphaTogether.removeFromGroup("display chessman label", this);
	}
	
	#region ITweenGroup implementation
	public GameObject targetGameObject()
	{
		return maskLabel.gameObject;
	}

	/// <summary>
	/// The same index selects both the text and the colour from the two parallel lists.
	/// </summary>
	public void onIndexChanged(int index)
	{
		maskLabel.text = labelList[index];
		maskLabel.color = labelColorList[index];
	}
	#endregion
}
