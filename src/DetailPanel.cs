/*
 * Shows and hides the detail view of one chessman. showDetail activates the panel, fills the
 * widgets through DetailRenderer, and fades the panel and its description panel in. The back
 * button's collider is enabled only after the fade, so isOpen reports true only from then on.
 * Releasing the back button calls hideDetail, which disables the collider at once and fades out;
 * when the fade ends the object is deactivated, and every eighth hide also unloads unused assets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DetailPanel : DCBase
{
    #region public var
    /// <summary>
    /// Number of hides between calls to Resources.UnloadUnusedAssets.
    /// </summary>
    const int MaxPerformTimes = 8;
    public UIPanel      panel;
    public UIPanel      descPanel;
    /// <summary>
    /// Its collider gates input: disabled while fading, enabled once the panel is fully shown.
    /// </summary>
    public UIWidget     backButtonSprite;

    // part 1
    public UISprite     artist;
    public UITexture    avatar;

    // part 2
    public UISprite     typeIcon;
    public UISprite     combatIcon;
    public UISprite     attrIcon0;
    public UISprite     attrIcon1;
    public UILabel      orderLabel;
    public UILabel      nameLabel;
    public UILabel      limitLabel;
    public UILabel      attrLabel0;
    public UILabel      attrLabel1;
    public UITable      descriptionTable;
    public UITable      starTable;
    public UIScrollBar  descriptionScrollBar;

    // setting
    public float        fadeoutDuration = 0.5f;
    #endregion
    #region private var
    /// <summary>
    /// Hides since the last unload; reset to 0 when it reaches MaxPerformTimes.
    /// </summary>
    int performTimes = 0;

    #endregion
    public bool isOpen()
    {
        bool enabled = true;
        // False during the fade-in, because the collider is enabled only when it ends.
        return NGUITools.GetActive(gameObject) && backButtonSprite.GetComponent<Collider>().enabled == enabled;
    }

    public void showDetail(Chessman chessman)
    {
        NGUITools.SetActiveSelf(gameObject, true);
        resetWithChessman(chessman);
        StartCoroutine(_showDetail());
    }

    /// <summary>
    /// Raw data is first turned into a chessman through the factory, then shown like any other
    /// chessman.
    /// </summary>
    public void showDetail(ChessmanData oriData)
    {
        NGUITools.SetActiveSelf(gameObject, true);
        resetWithData(oriData);
        StartCoroutine(_showDetail());
    }

    IEnumerator _showDetail()
    {
        TweenAlpha.Begin(gameObject, fadeoutDuration, 1);
        TweenAlpha.Begin(descPanel.gameObject, fadeoutDuration, 1);
        // Input stays blocked for the full fade duration.
        yield return new WaitForSeconds(fadeoutDuration);

        backButtonSprite.GetComponent<Collider>().enabled = true;   
    }

    public void hideDetail(GameObject o)
    {
        backButtonSprite.GetComponent<Collider>().enabled = false;

        TweenAlpha tweenAlpha = TweenAlpha.Begin(gameObject, fadeoutDuration, 0);
        TweenAlpha.Begin(descPanel.gameObject, fadeoutDuration, 0);

        // Registered as one-shot, so didHidePanel runs once for this fade.
        EventDelegate.Add(tweenAlpha.onFinished, didHidePanel, true);
    }

    void Start()
    {
        eventBinding();
    }

    void eventBinding()
    {
        DCUIEventHandler uieh = backButtonSprite.GetComponent<DCUIEventHandler>();
        // The handler keeps this panel and calls hideDetail on release.
        uieh.setHandler(new UEHDetailPanelBackButton(this));
    }

    void didHidePanel()
    {
        NGUITools.SetActiveSelf(gameObject, false);

        performTimes++;

        // The 8th hide unloads assets and resets the counter, so the next unload comes on the
        // 16th.
        if (performTimes >= MaxPerformTimes)
        {
            performTimes = 0;
            Resources.UnloadUnusedAssets();
        }
    }

    void resetWithData(ChessmanData data)
    {
        Chessman infoChessman = ChessmanFactory.instance.resetInfoChessman(data);
        resetWithChessman(infoChessman);
    }

    void resetWithChessman(Chessman infoChessman)
    {
        // 替换text
        DCLocalization l10n = DCLocalization.instance;
        // The localized template's "{num}" is replaced by the display id.
        orderLabel.text = l10n.Get("chesspiece_display_id").Replace("{num}", infoChessman.displayId);
        nameLabel.text  = l10n.Get(infoChessman.nameKey);
        // 等级数
        DetailRenderer.setupStars(infoChessman.rarity, starTable);
        // 头像
        StartCoroutine(DetailRenderer.loadAvatar(this, infoChessman, avatar));
        // 绘师name
        artist.spriteName = string.Format("artist {0}", infoChessman.artist);
        // The artist sprite is picked by the chessman's artist value and sized to its native
        // pixels.
        artist.MakePixelPerfect();
        // 怪物能力说明
        DetailRenderer.createDescription(infoChessman, descriptionTable, descriptionScrollBar);
        // 头顶图标与数值
        DetailRenderer.setLabelAndIcon(infoChessman,
                                        limitLabel, 
                                        typeIcon, combatIcon, attrIcon0, attrIcon1, 
                                        attrLabel0, attrLabel1);
    }

}
