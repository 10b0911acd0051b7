/*
 * Handles a lost battle. On entry it records Lose status, holds the UI and starts the lose
 * sequence: fade the music over 1s, wait 1s, play the failure sound, then run the lose animation.
 * When the animation ends it shows a tips dialog, and pressing OK unloads unused assets before
 * loading the "lobby" scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Quaritix;

public class GPHeroLoseState : FSMState<GamePlayManager>
{
    GamePlayManager gm;

    public GPHeroLoseState ()
    {
    }

    public void enter (GamePlayManager owner)
    {
        this.gm = owner;
        gm.holdUI ();
        gm.updateBattlefieldStatus (BattlefieldData.BattleStatus.Lose);
        gm.StartCoroutine (loseAnimationFlow ());
    }

    public void update (GamePlayManager owner)
    {
    }

    public void exit (GamePlayManager owner)
    {
    }

    void didClickOK()
    {
        gm.StartCoroutine (gotoLobby ());
    }

    IEnumerator gotoLobby()
    {
        // The scene loads only after the unload has finished.
        yield return Resources.UnloadUnusedAssets ();
        Application.LoadLevel ("lobby");
    }

    void toShowDialog ()
    {
        var localization = DCLocalization.instance;
        string title = localization.Get ("tips_title");
        // The integer Random.Range excludes its upper bound, so the key is one of tips_0 to
        // tips_19.
        string content = localization.Get (string.Format ("tips_{0}", Random.Range (0, 20)));

        ButtonInfo btnOk = new ButtonInfo ();
        btnOk.buttonText = localization.Get ("dialog_btn_ok");
        btnOk.callback = didClickOK;

        var btnList = new List<ButtonInfo> {btnOk};

        gm.uiController.dialogController.showMediumDialog (title, content, btnList, true);
        // The mask is turned off after the dialog is shown.
        gm.uiController.dialogController.hasMask = false;
    }

    IEnumerator loseAnimationFlow ()
    {
        DCAudioController.stopMusic(1f);
        yield return new WaitForSeconds (1.0f);
        NGUITools.PlaySound (gm.audioFailure);
        NGUITools.SetActiveSelf(gm.uiController.loseAnimation.gameObject, true);
        // toShowDialog is handed to the animation as its completion callback.
        yield return gm.uiController.loseAnimation.startAnimation(toShowDialog);
    }
}
