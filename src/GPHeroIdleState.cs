/*
 * Prepares the hero's idle turn. It posts "heroIdle", activates the hand and the leader, shows the
 * pass tip only when the hero cannot do anything, and then shows at most one tutorial or tip
 * chosen from PlayerPrefs flags. update and exit do nothing.
 */
using UnityEngine;
using Quaritix;

public class GPHeroIdleState : FSMState<GamePlayManager>
{
    GamePlayManager gm;

    public GPHeroIdleState ()
    {
    }

    public void enter (GamePlayManager owner)
    {
        this.gm = owner;

        NotificationCenter.DefaultCenter ().postNotification ("heroIdle", gm, null);

        gm.hero.activateHandChessman ();
        gm.hero.activateLeader ();

        if (gm.hero.canDoSomething())
        {
            gm.uiController.hidePassTip();
        }
        else
        {
            gm.uiController.showPassTip();
        }

        // Without battlefield data no tutorial or tip is shown.
        BattlefieldData bfData = gm.getBattlefieldData();
        if (bfData == null)
        {
            return;
        }

        var localization = DCLocalization.instance;
        // Only the first match applies. The first-battle tutorial (not in puzzle missions) clears
        // its flag. The redraw reminder needs its flag enabled and a stuck hand, and it does not
        // clear the flag here, so it can repeat. The castle tip appears once outside puzzles when
        // a styled castle exists.
        if (bfData.missionType != MissionPostman.MissionType.puzzle && PlayerPrefs.GetInt("first time battle", 1) == 1)
        {
            PlayerPrefs.SetInt("first time battle", 0);
            gm.uiController.showCoinRedrawTutorial(localization.Get("bf_redraw_tutorial"), false);
        }
        else if (PlayerPrefs.GetInt("enable redraw remind", 1) == 1 && gm.hero.isTwoHandStuck())
        {
            gm.uiController.showCoinRedrawTutorial(localization.Get("bf_redraw_remind"), true);
        }
        else
        {
            GamePlayCastle castle;
            if (bfData.missionType != MissionPostman.MissionType.puzzle
                && PlayerPrefs.GetInt("enable castle info tip", 1) == 1
                && anyCastleInBattle(out castle))
            {
                PlayerPrefs.SetInt("enable castle info tip", 0);
                gm.uiController.showCastleInfoTip(castle);
            }
        }
    }

    public void update (GamePlayManager owner)
    {
    }

    public void exit (GamePlayManager owner)
    {
    }

    /// <summary>
    /// Returns the first castle, in list order, whose style is not None.
    /// </summary>
    private bool anyCastleInBattle(out GamePlayCastle castle)
    {
        castle = null;
        var castles = gm.bf.castleController.getCastles();
        if (castles == null)
        {
            return false;
        }
        for (int i = 0; i != castles.Count; i++)
        {
            var c = castles[i];
            if (c.getStyle() != GamePlayCastle.Style.None)
            {
                castle = c;
                return true;
            }
        }
        return false;
    }
}
