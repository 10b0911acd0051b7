using UnityEngine;

/// <summary>
/// A small floating box of text over the lobby, sized for what it tells. Null text hides it.
/// </summary>
public class DCFloatingDialog : DCBase
{
	public enum Size
	{
		Exp,
		SmeltQuality
	}

	public UISprite background;
	public UILabel label;

	public void setSize(Size size)
	{
		if (size == Size.Exp)
		{
			background.width = 330;
			background.height = 90;
		}
		else
		{
			background.width = 250;
			background.height = 70;
		}
	}

	public void setText(string text)
	{
		NGUITools.SetActiveSelf(gameObject, text != null);
		label.text = text ?? string.Empty;
	}
}
