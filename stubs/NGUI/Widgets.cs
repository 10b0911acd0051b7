// Stand-in for NGUI's widgets, headless: sprites, labels, textures and panels keep what is set on
// them (text, sprite name, colour, alpha, depth, size) and draw nothing.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }
}

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	public Color color = Color.white;
	public Pivot pivot = Pivot.Center;
	public int depth;
	public int width = 100;
	public int height = 100;

	public override float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}

	public virtual void MakePixelPerfect() { }
}

public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName;
}

public class UILabel : UIWidget
{
	public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }

	public string text = "";
	public UIFont bitmapFont;
	public int fontSize = 16;
	public int spacingY;
	public bool supportEncoding = true;
	public Overflow overflowMethod = Overflow.ShrinkContent;
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
}

public class UIPanel : UIRect
{
	public delegate void OnClippingMoved(UIPanel panel);

	float mAlpha = 1f;
	public int depth;
	public bool widgetsAreStatic;
	public Vector2 clipOffset;
	/// <summary>The clipped area: centre x, y and width, height, in the panel's space.</summary>
	public Vector4 baseClipRegion = new Vector4(0f, 0f, 640f, 1136f);
	public OnClippingMoved onClipMove;

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	/// <summary>Bottom-left, top-left, top-right, bottom-right of the clipped area.</summary>
	public Vector3[] worldCorners
	{
		get
		{
			float x = baseClipRegion.x + clipOffset.x, y = baseClipRegion.y + clipOffset.y;
			float hw = baseClipRegion.z * 0.5f, hh = baseClipRegion.w * 0.5f;
			return new Vector3[]
			{
				transform.TransformPoint(new Vector3(x - hw, y - hh)),
				transform.TransformPoint(new Vector3(x - hw, y + hh)),
				transform.TransformPoint(new Vector3(x + hw, y + hh)),
				transform.TransformPoint(new Vector3(x + hw, y - hh)),
			};
		}
	}
}

public class UIAtlas : MonoBehaviour { }

public class UIFont : MonoBehaviour { }
