/*
 * A permanent marker that makes the owner count as elite through the IsElite category. It cannot
 * be dispelled and registers no events.
 */
using UnityEngine;
using JsonFx.Json;

//　エリート　[武將]
public class Elite : Condition, IIsElite
{
    public Elite() : base()
    {
    }

    public override bool canBeDispelled()
    {
        // Always false, which is why the description adds the no-dispel text.
        return false;
    }

    public override void onAddToChessman(Chessman chessman, object data,IAddonSender sender)
    {
        base.onAddToChessman(chessman, data,sender);
    }

    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_elite_title");
    }

    public override string getBattleDescription()
    {
        DCLocalization loc = DCLocalization.instance;
        return loc.Get("battleinfo_elite_desc") + loc.Get("battleinfo_no_dispel");
    }
    public override Category getCategory()
    {
        return Category.IsElite;
    }

    public override int getWeight()
    {
        return 100;
    }
    /// <summary>
    /// Empty: the marker needs no event subscriptions or refresh when it is activated.
    /// </summary>
    protected override void _activate()
    {

    }

    protected override void _deactivate()
    {
    }

    //　IIsElite
    public bool isElite()
    {
        // Always true while the condition is attached.
        return true;
    }
}
