/*
 * Wraps a lobby button's enabled state. On a change, it toggles the UIButton if one is attached,
 * or the collider otherwise, and tints the child sprites white when enabled or grey when disabled.
 * With no UIButton, it also tints the UISprite on this object.
 */
using UnityEngine;

public class LobbyButton : DCBase
{
    public enum State
    {
        Normal,
        Disabled,
    }
    public UIWidget[] childSprites;
    public UIButton uiButton;
    // Use this for initialization
    void Start()
    {
        // This replaces any inspector value with the attached UIButton, or with null if there is
        // none, which sends both accessors down the collider path.
        uiButton = GetComponent<UIButton>();
    }

    public bool isEnabled
    {
        set
        {
            // The comparison goes through the getter, so the current state comes from the UIButton
            // or the collider, not from a stored flag; setting the same value again changes
            // nothing.
            if (isEnabled != value)
            {
                if (uiButton != null)
                {
                    uiButton.isEnabled = value;
                }
                else
                {
                    GetComponent<Collider>().enabled = value;
                }
                setState(value ? State.Normal : State.Disabled);
            }
        }
        get
        {
            if (uiButton != null)
            {
                return uiButton.isEnabled;
            }
            // Without a UIButton, the collider's enabled flag is the state, so this object then
            // needs a Collider.
            return GetComponent<Collider>().enabled;
        }
    }

    void setState(State state)
    {
        switch (state)
        {
            case State.Disabled:
                setSpriteColor(Color.grey);
                break;
            // Any other value falls through to Normal and tints white.
            default:
            case State.Normal:
                setSpriteColor(Color.white);
                break;
        }
    }

    void setSpriteColor(Color color)
    {
        // This object's own sprite is tinted only when no UIButton is attached.
        if (uiButton == null)
        {
            UISprite sprite = GetComponent<UISprite>();
            if (sprite != null)
            {
                sprite.color = color;
            }
        }

        if (childSprites != null)
        {
            for (int i = 0; i < childSprites.Length; i++)
            {
                childSprites[i].color = color;
            }
        }
    }
}
