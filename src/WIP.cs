/// <summary>
/// A marker component with no effect: it cannot be dispelled, has no icon and has addon priority
/// -1000, and it only shows a localized work-in-progress title and description.
/// </summary>
public class WIP : ChessmanComponent, IBattleStart
{
    public override int getAddonPriority()
    {   return -1000;   }

    public override bool canBeDispelled()
    {   return false;   }

    public override string getAddonIconName()
    {   return null;    }

    public override string getBattleTitle()
    {   return DCLocalization.instance.Get("battleinfo_work_in_progress_title");    }

    public override string getBattleDescription()
    {   return DCLocalization.instance.Get("battleinfo_work_in_progress_desc");    }
}
