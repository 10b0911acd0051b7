/*
 * Static helpers that fill the chessman detail widgets. setupStars shows one star per rarity point
 * and adds sprites when too few exist. loadAvatar swaps the portrait texture, loading it from an
 * asset bundle on disk. createDescription rebuilds the scrollable table of skill icons and text
 * rows, and setLabelAndIcon switches the header icons and numbers by chessman type. New widgets
 * are built as GameObjects under the given table and named by a running index, with atlases and
 * fonts loaded through ResourceLoader.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class DetailRenderer
{
    /// <summary>
    /// Fixed width of each description label; its height grows with the wrapped text.
    /// </summary>
    static int descriptionWidth = 570;

    public static void setupStars(int rarity, UITable starTable)
    {
        UISprite[] stars = starTable.GetComponentsInChildren<UISprite>();

        if (stars == null)
        {
            UIAtlas atlas = ResourceLoader.instance.getAtlas("Atlas/Detail/detail atlas");

            for (int i = 0; i < rarity; i++)
            {
                createStar(atlas, starTable);
            }
        }
        else if (rarity <= stars.Length)
        {
            rarity = Mathf.Clamp(rarity, 0, rarity);
            // Stars beyond the rarity are disabled, not destroyed, so later calls can enable them
            // again; e.g. 5 stars and rarity 3 enable stars 0 to 2 and disable 3 and 4.
            int numShouldDisable = stars.Length - rarity;

            // enable stars
            for (int i = 0; i < rarity; i++)
            {
                    stars[i].enabled = true;
            }

            // disable stars
            for (int i = rarity; i < rarity + numShouldDisable; i++)
            {
                    stars[i].enabled = false;
            }
        }
        else
        {
            // When rarity exceeds the star count, the missing stars are created and the existing
            // ones enabled; e.g. 2 stars and rarity 5 add 3.
            int numShouldAdd = rarity - stars.Length;
            UIAtlas atlas = ResourceLoader.instance.getAtlas("Atlas/Detail/detail atlas");

            for (int i = 0; i < numShouldAdd; i++)
                createStar(atlas, starTable);

            for (int i = 0; i < stars.Length; i++)
                stars[i].enabled = true;
        }

        // The table is laid out again after the star counts change.
        starTable.Reposition();
    }

    static void createStar(UIAtlas atlas, UITable starTable)
    {
        GameObject star = new GameObject("star icon");
        star.transform.parent = starTable.transform;
        star.transform.localScale = Vector3.one;
        UISprite s = star.AddComponent<UISprite>();
        s.atlas = atlas;
        s.spriteName = "rarity star";
        s.depth = 1;
        // Sized to the sprite's native pixels.
        s.MakePixelPerfect();
    }

    /// <summary>
    /// Runs to completion on its first step, since it never yields a value and only leaves early
    /// through yield break.
    /// </summary>
    public static IEnumerator loadAvatar(DetailPanel detailPanel, Chessman infoChessman, UITexture avatar)
    {
        // cleanup
        if (string.IsNullOrEmpty(infoChessman.avatarName))
        {
            // Without an avatar name the texture widget is hidden and nothing is loaded.
            avatar.enabled = false;
            yield break;
        }
        else
        {
            avatar.enabled = true;
        }

        if (avatar.mainTexture != null)
        {
            // The previous portrait texture is unloaded before the new one is assigned.
            Resources.UnloadAsset(avatar.mainTexture);
        }

        // load
        AssetBundleData.BundleInfo info = DownloadPostman.instance.getAssetBundleInfo().dictionary[infoChessman.avatarName];
        // The bundle file path is relative to persistentDataPath.
        AssetBundle assetbundle = AssetBundle.LoadFromFile(Path.Combine(Application.persistentDataPath, info.filePathName));
        Texture texture = assetbundle.LoadAsset(infoChessman.avatarName) as Texture;
        // Unload(false) frees the bundle but keeps the texture already loaded from it.
        assetbundle.Unload(false);

        // assign
        avatar.mainTexture = texture;
        avatar.MakePixelPerfect();
    }

    public static void createDescription(Chessman infoChessman, UITable descriptionTable, UIScrollBar descriptionScrollBar)
    {
        // Old rows are cleared and the scrollbar reset to 0 before rebuilding.
        descriptionTable.transform.removeAllChildren();
        descriptionScrollBar.value = 0;

        List<IAddon> addons = infoChessman.getAllAddons();
        // Addons are reordered by priority before any row is made.
        addons = sortAddonsForDetail(addons);
        DCLocalization l10n = DCLocalization.instance;


        int i = 0;
        int currentIndex = 0;
        IChessmanAction action;

        bool hasDescription = false;

        // Each addon gives an optional skill icon, when it is an action, then an optional text
        // row. currentIndex advances on every attempt even when nothing is created, so names stay
        // distinct and increasing; e.g. an action first gets icon "0" and label "1", and the next
        // addon's label is "2".
        while (i < addons.Count)
        {
            action = addons[i] as IChessmanAction;

            if (action != null)
            {

                if (createActionIcon(currentIndex, action, descriptionTable.transform))
                    hasDescription = true;

                currentIndex++;
            }

            if (createDescriptionLabel(currentIndex, addons[i].getBattleTitle(), addons[i].getBattleDescription(), true, descriptionTable.transform))
                hasDescription = true;

            i++;
            currentIndex++;
        }

        
        // When no icon or label was created, a single placeholder row is added.
        if (!hasDescription)
        {
            createDescriptionLabel(currentIndex, l10n.Get("battleinfo_nothing"), null, true, descriptionTable.transform);
            currentIndex++;
        }

        // A tags row, when the chessman has tags, follows the skills.
        string tagsText = getTagText(infoChessman, l10n);
        if (!string.IsNullOrEmpty(tagsText))
        {
            createDescriptionLabel(currentIndex, tagsText, null, true, descriptionTable.transform);
            currentIndex++;
        }

        if (!string.IsNullOrEmpty(infoChessman.description))
        {
            // The flavor text is the last row and the only one without a trailing newline.
            createDescriptionLabel(currentIndex, l10n.Get(infoChessman.description), null, false, descriptionTable.transform);
        }

        // The table lays out the new children on its next update.
        descriptionTable.repositionNow = true;
    }

    /// <summary>
    /// Reorders the given list in place and returns it: negative priorities first, zeros in their
    /// original order, positives last, each group ascending. E.g. priorities [2, 0, -1, -3, 0, 1]
    /// become [-3, -1, 0, 0, 1, 2]. A null list is returned as is.
    /// </summary>
    static List<IAddon> sortAddonsForDetail(List<IAddon> addons)
    {
        if (addons == null)
            return addons;

        List<IAddon> forehand = new List<IAddon>();
        List<IAddon> postposition = new List<IAddon>();

        // Walking backward keeps RemoveAt from shifting entries not yet visited.
        for (int i = addons.Count - 1; i >= 0; i--)
        {
            int prio = addons[i].getAddonPriority();

            if (prio < 0)
            {
                forehand.Add(addons[i]);
                addons.RemoveAt(i);
            }
            else if (prio > 0)
            {
                postposition.Add(addons[i]);
                addons.RemoveAt(i);
            }
        }

        if (forehand.Count > 0)
        {
            // List.Sort is not stable, so addons with equal priority may swap order.
            forehand.Sort((IAddon x, IAddon y) =>
            {
                return x.getAddonPriority().CompareTo(y.getAddonPriority());
            });

            addons.InsertRange(0, forehand);

        }

        if (postposition.Count > 0)
        {
            postposition.Sort((IAddon x, IAddon y) =>
            {
                return x.getAddonPriority().CompareTo(y.getAddonPriority());
            });

            addons.AddRange(postposition);
        }

        return addons;
    }

    static bool createActionIcon(int index, IChessmanAction action, Transform parent)
    {
        // An action with no icon name gets no icon, and the call returns false.
        string spriteName = action.iconSpriteName();

        if (string.IsNullOrEmpty(spriteName))
            return false;

        ResourceLoader rl = ResourceLoader.instance;

        GameObject go = new GameObject(index.ToString());
        go.transform.parent = parent;
        go.transform.localScale = Vector3.one;
        UISprite bg = go.AddComponent<UISprite>();
        bg.atlas = rl.getAtlas("Atlas/Common/common atlas");
        bg.spriteName = "skill background";
        bg.MakePixelPerfect();
        // Built as a left-pivoted background with icon and border children; the icon draws at
        // depth 1, above the background.
        bg.pivot = UIWidget.Pivot.Left;

        GameObject icon = new GameObject("skill icon");
        icon.transform.parent = go.transform;
        icon.transform.localScale = Vector3.one;
        UISprite iconSprite = icon.AddComponent<UISprite>();
        iconSprite.atlas = rl.getAtlas("Atlas/ComponentIcon/component atlas");
        iconSprite.spriteName = spriteName;
        iconSprite.depth = 1;
        iconSprite.MakePixelPerfect();

        GameObject border = new GameObject("border");
        border.transform.parent = go.transform;
        border.transform.localScale = Vector3.one;
        UISprite borderSprite = border.AddComponent<UISprite>();
        borderSprite.atlas = bg.atlas;

        // Proactive and passive skills get their own borders; disabled and any other type share
        // the disabled border.
        switch (action.skillType())
        {
            case SkillIcon.SkillType.Proactive:
                borderSprite.spriteName = "skill border";
                break;
            case SkillIcon.SkillType.Passive:
                borderSprite.spriteName = "skill passive border";
                break;
            default:
            case SkillIcon.SkillType.Disabled:
                borderSprite.spriteName = "skill disabled border";
                break;
        }

        borderSprite.MakePixelPerfect();

        // The whole icon is scaled to 80% after its parts are sized to their native pixels.
        go.transform.localScale = new Vector3(0.8f, 0.8f);
        return true;
    }

    static bool createDescriptionLabel(
            int index, 
            string title,
            string description,
            bool hasNextLine,
            Transform parent)
    {
        // Title and description are joined by a newline, and either is used alone when the other
        // is empty; e.g. "A" and "B" give "A\nB".
        string descriptionText = title;
        if (string.IsNullOrEmpty(descriptionText))
        {
            descriptionText = description;
        }
        else if (!string.IsNullOrEmpty(description))
        {
            descriptionText = string.Format("{0}\n{1}", descriptionText, description);
        }

        // Returns false and creates nothing when both title and description are empty.
        if (string.IsNullOrEmpty(descriptionText))
            return false;

        // A trailing newline spaces this row from the next one.
        if (hasNextLine)
            descriptionText += "\n";

        GameObject go = new GameObject(index.ToString());
        go.transform.parent = parent;
        go.transform.localScale = Vector3.one;
        UILabel skillDesLabel = go.AddComponent<UILabel>();
        skillDesLabel.bitmapFont = ResourceLoader.instance.getFont("L10n/Common/tt LiHei Pro 30");
        // Markup in the text is shown literally.
        skillDesLabel.supportEncoding = false;
        // With the width fixed, the label grows in height to fit the wrapped text.
        skillDesLabel.overflowMethod = UILabel.Overflow.ResizeHeight;
        skillDesLabel.pivot = UIWidget.Pivot.Left;
        skillDesLabel.width = descriptionWidth;
        skillDesLabel.text = descriptionText;
        skillDesLabel.fontSize = 24;
        skillDesLabel.spacingY = 5;

        return true;
    }

    static string getTagText(Chessman infoChessman, DCLocalization l10n)
    {
        string[] tags = infoChessman.tags;
        // A chessman without tags yields null, so no tags row is added.
        if (tags == null)
            return null;

        string[] descriptionArray = new string[tags.Length];
        string format = l10n.Get("tag_format");
        string separator = l10n.Get("tag_separator");
        // The first and last characters of the localized separator are dropped; e.g. a
        // four-character value keeps its middle two.
        separator = separator.Substring(1, separator.Length -2);

        for (int i = 0; i < tags.Length; i++)
        {
            // Each tag key is localized and placed into the localized tag format.
            descriptionArray[i] = string.Format(format, l10n.Get(tags[i]));
        }

        return string.Join(separator, descriptionArray);
    }

    public static void setLabelAndIcon(Chessman infoChessman, UILabel limitLabel, UISprite typeIcon, UISprite combatIcon, UISprite attrIcon0, UISprite attrIcon1, UILabel attrLabel0, UILabel attrLabel1)
    {
        DCLocalization l10n = DCLocalization.instance;

        // Leaders show their rank limit and SP, hiding the combat icon and the first attribute
        // slot.
        if (infoChessman.type == Chessman.ChessmanType.Leader)
        {
            limitLabel.enabled = true;
            limitLabel.text = l10n.Get("label_leader_rank_limit").Replace("{num}", infoChessman.rankLimit.ToString());
            typeIcon.spriteName = "detail type icon Leader";
            combatIcon.enabled = false;
            attrIcon0.enabled = false;
            attrLabel0.enabled = false;
            attrIcon1.enabled = true;
            attrLabel1.enabled = true;
            attrIcon1.spriteName = "detail sp icon";

            // In battle the current SP is shown, otherwise the maximum.
            if (infoChessman.inBattle)
            {
                attrLabel1.text = numberToEmoticon(infoChessman.sp);
            }
            else
            {
                attrLabel1.text = numberToEmoticon(infoChessman.maxSP);
            }
        }
        else if (infoChessman.type == Chessman.ChessmanType.Unit)
        {
            // Units show member limit, a combat type icon, power in the first slot and HP in the
            // second.
            limitLabel.enabled = true;
            limitLabel.text = l10n.Get("label_member_number_limit").Replace("{num}", infoChessman.limit.ToString());
            typeIcon.spriteName = "detail type icon Unit";

            combatIcon.enabled = true;
            combatIcon.spriteName = string.Format("detail combat {0}", infoChessman.combatType);

            attrIcon0.enabled = true;
            attrLabel0.enabled = true;
            attrIcon1.enabled = true;
            attrLabel1.enabled = true;
            attrIcon0.spriteName = "detail power icon";
            attrLabel0.text = numberToEmoticon(infoChessman.power);

            attrIcon1.spriteName = "detail hp icon";
            attrLabel1.text = numberToEmoticon(infoChessman.hp);
        }
        else if (infoChessman.type == Chessman.ChessmanType.Item)
        {
            // Items show only the bare limit number and hide the combat icon and both attribute
            // slots; any other type leaves the widgets as they were.
            limitLabel.enabled = true;
            limitLabel.text = infoChessman.limit.ToString();
            typeIcon.spriteName = "detail type icon Item";

            combatIcon.enabled = false;
            attrIcon0.enabled = false;
            attrLabel0.enabled = false;
            attrIcon1.enabled = false;
            attrLabel1.enabled = false;
        }
    }

    /// <summary>
    /// Puts ":)" before every character of the number's text.
    /// </summary>
    static string numberToEmoticon(float number)
    {
        string numberString = number.ToString();

        for (int i = 0, length = numberString.Length, j = 0; i < length; i++)
        {
            // j advances by 3 because each insertion adds two characters before the one just
            // passed; e.g. 12 becomes ":)1:)2".
            numberString = numberString.Insert(j, ":)");
            j += 3;
        }

        return numberString;
    }
}
