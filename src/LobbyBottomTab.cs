/*
 * Drives one lobby tab button: its sprite, collider and note badge follow the selected and
 * disabled flags, a click switches the lobby to the page named by toPage, and pressing raises its
 * draw depth. Every set of selected or disabled re-runs checkLayout, so the look always matches
 * the latest flags.
 */
using UnityEngine;

public class LobbyBottomTab : DCBase
{
    public UISprite sprite;
    public UISprite noteIcon;
    public UILabel noteLabel;
    public Color disabledColor;

    public string tabName;
    public string toPage;

    private bool _selected;
    private bool _disabled;
    private int _noteNumber;
    private Color labelColor;
    private Color noteColor;

    public bool selected
    {
        get
        {
            return _selected;
        }

        set
        {
            _selected = value;
            checkLayout();
        }
    }

    public bool disabled
    {
        get
        {
            return _disabled;
        }

        set
        {
            _disabled = value;
            checkLayout();
        }
    }

    public int noteNumber
    {
        get
        {
            return _noteNumber;
        }

        // 0 hides the badge, values below 99 show the number itself, and 99 or more show "99+"; a
        // negative value is not 0, so it is shown as it is.
        set
        {
            _noteNumber = value;
            if (_noteNumber == 0)
            {
                NGUITools.SetActiveSelf(this.noteIcon.gameObject, false);
            } else
            {
                if (_noteNumber < 99)
                {
                    noteLabel.text = _noteNumber.ToString();
                    NGUITools.SetActiveSelf(this.noteIcon.gameObject, true);
                } else
                {
                    noteLabel.text = "99+";
                    NGUITools.SetActiveSelf(this.noteIcon.gameObject, true);
                }
            }
        }
    }

    void Start()
    {
        // The starting badge colors are kept so the normal and selected layouts can restore them
        // after the disabled layout has tinted them.
        labelColor = noteLabel.color;
        noteColor = noteIcon.color;
    }

    void OnClick()
    {
        LobbyManager lm = LobbyManager.instance;
        LobbyPage to = lm.getPage(toPage);
        lm.changePage(to);
    }

    void OnPress(bool isDown)
    {
        if (isDown)
        {
            this.focusDepth();
        } else
        {
            this.resetDepth();
        }
    }

    /// <summary>
    /// Disabled overrides selected: a tab that is both disabled and selected gets the disabled look
    /// and no click handling.
    /// </summary>
    private void checkLayout()
    {
        if (_disabled)
        {
            disabledLayout();
        } else
        {
            if (_selected)
            {
                selectedLayout();
            } else
            {
                normalLayout();
            }
        }
    }

    private void normalLayout()
    {
        this.GetComponent<Collider>().enabled = true;
        // Sprite names come from tabName; tabName "Team" gives "tab Team", "tab Team selected" and
        // "tab Team disabled" for the three layouts.
        string spriteName = string.Format("tab {0}", this.tabName);
        this.sprite.spriteName = spriteName;
        this.noteIcon.color = this.noteColor;
        this.noteLabel.color = this.labelColor;
    }

    private void selectedLayout()
    {
        this.GetComponent<Collider>().enabled = true;
        string spriteName = string.Format("tab {0} selected", this.tabName);
        this.sprite.spriteName = spriteName;
        this.noteIcon.color = this.noteColor;
        this.noteLabel.color = this.labelColor;
    }

    private void disabledLayout()
    {
        // With the collider off, the tab receives no clicks or presses until it is enabled again.
        this.GetComponent<Collider>().enabled = false;
        string spriteName = string.Format("tab {0} disabled", this.tabName);
        this.sprite.spriteName = spriteName;

        this.noteIcon.color = this.disabledColor;
        this.noteLabel.color = this.disabledColor;
    }

    private void resetDepth()
    {
        this.setBaseDepth(2);
    }

    private void focusDepth()
    {
        this.setBaseDepth(10);
    }

    /// <summary>
    /// The badge icon and its label stay one and two steps above the sprite, so on press the whole
    /// tab moves from depths 2, 3, 4 to 10, 11, 12, and back on release.
    /// </summary>
    private void setBaseDepth(int baseDepth)
    {
        sprite.depth = baseDepth;
        noteIcon.depth = baseDepth + 1;
        noteLabel.depth = baseDepth + 2;
    }
}
