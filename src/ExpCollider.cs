/*
 * Fills a floating dialog with the player's experience, using localized templates. At the maximum
 * rank it shows only the current experience; otherwise it shows the current experience and the
 * threshold for the next rank.
 */
using UnityEngine;

public class ExpCollider : DCFloatingDialogCollider
{
    public override void setupStyle()
    {
        floatingDialog.setSize( DCFloatingDialog.Size.Exp );
    }

    public override void updateInfo()
    {
        LobbyManager lobbyManager = LobbyManager.instance;
        DCLocalization loc = DCLocalization.instance;
        
        ExpManager em = lobbyManager.topFrame.getExpManager();
        string updatedText = null;
        int exp = PlayerPostman.instance.playerData.exp;

        if (em.isMaxRank(exp))
        {
            updatedText = loc.Get("lbl_exp_detail_info_full");
            updatedText = updatedText.Replace("{current}", exp.ToString("N0"));
        } else
        {
            int rank = em.getRank(exp);
            // getNextExp(rank) returns the table entry at index rank, which is the minimum
            // experience for rank + 1.
            int nextExp = em.getNextExp(rank);

            updatedText = loc.Get("lbl_exp_detail_info");
            // "N0" adds group separators and no decimals, so 12345 appears as 12,345 in cultures
            // that use commas.
            updatedText = updatedText.Replace("{current}", exp.ToString("N0"))
                .Replace("{next}", nextExp.ToString("N0"));
        }
        floatingDialog.setText(updatedText);
    }

    public override void setupPosition( Vector3 lastWorldPosition )
    {
        // The passed position is ignored; the dialog always sits at the same local position.
        floatingDialog.transform.localPosition = new Vector3( -175.0f, 440.0f );
    }
}
