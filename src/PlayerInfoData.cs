/*
 * Public profile of another player, used to build dialog titles and to pick one support leader.
 */
using UnityEngine;

public class PlayerInfoData
{
    public int displayId;
    public string playerName;
    public int rank;
    public System.DateTime lastTokenTime;
    public string[] supportLeader;
    private int randomSupport = -1;
    
    public PlayerInfoData(){}

    public string dialogTitleText()
    {
        // The title has three lines: the name, the localized rank line with {num} replaced, and
        // the formatted display id.
        string result = playerName + "\n";
        result += DCLocalization.instance.Get("friend_rank").Replace("{num}", rank.ToString()) + "\n";
        result += PlayerData.getDisplayId(displayId);

        return result;
    }

	public string dialogTitleTextStranger()
	{
		DCLocalization loc = DCLocalization.instance;
		string result = playerName + "\n";
		result += loc.Get("friend_rank").Replace("{num}", rank.ToString()) + "\n";
		// Strangers show a localized marker in place of the display id.
		result += loc.Get("stranger_mark_in_dialog");
		
		return result;
	}
    
    public string getSupportLeader()
    {
        // The index is drawn once and cached, so every later call returns the same leader for this
        // instance.
        if (randomSupport < 0)
        {
            randomSupport = UnityEngine.Random.Range( 0, supportLeader.Length );
        }
        return supportLeader[randomSupport];
    }
}
