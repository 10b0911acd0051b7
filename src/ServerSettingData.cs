/*
 * Server-provided settings and costs, plus a clock corrected to server time. initAfterDownload
 * must run after serverTime is filled; until then the offset is zero and getNow returns plain
 * device UTC.
 */
using UnityEngine;
using System;

public class ServerSettingData
{
    public int newDateHour;
    public bool needLoginKey;
    public float smeltCostFactor;
    public int maxFriendExtendTime;
    public int maxBoxExtendTime;
    [HideInInspector]
    private TimeSpan timeOffset;
    public float staminaRecoverSeconds;
    [HideInInspector]
    public DateTime serverTime;
    public bool giftCodeEnabled;
    public bool communityEnabled;
    public int transferCodeExpireSecond;
    public int transferCooldownSecond;
    public int[] coinCostRedraw;
    public int pokeCost;
    public int gemCostPoke;
    public int gemCostBox;
    public int gemCostRecharge;
    public int gemCostAddStamina10;
    public int gemCostAddStamina50;
    public int gemCostResetCooldown;
    public int gemCostExtendFriendSpace;

    public void initAfterDownload()
    {
        // Example: if the device reads 12:00:05 UTC when the server reported 12:00:00, the offset
        // is 5 seconds and later getNow calls run 5 seconds behind the device clock.
        this.timeOffset = DateTime.UtcNow - this.serverTime.ToUniversalTime();
    }

    public DateTime getNow()
    {
        DateTime utcNow = DateTime.UtcNow;
        return utcNow - this.timeOffset;
    }

    public int getTransferCodeExpireHours()
    {
        // Integer division truncates: 5400 seconds gives 1 hour here, and 100000 seconds gives 1
        // day in getTransferCooldownDays.
        return this.transferCodeExpireSecond / 3600;
    }

    public int getTransferCooldownDays()
    {
        return this.transferCooldownSecond / 86400;
    }
    
    public DateTime getNextNewDate()
    {
        DateTime now = this.getNow();
        DateTime result = new DateTime(now.Year, now.Month, now.Day, this.newDateHour, 0, 0);
        // With newDateHour 4, 03:59 gives today at 04:00 and 04:00 gives tomorrow at 04:00;
        // getPreviousNewDate then steps back one day.
        if (now.Hour >= this.newDateHour)
        {
            result = result.AddDays(1);
        }
        return result;
    }

    public DateTime getPreviousNewDate()
    {
        DateTime result = this.getNextNewDate();
        result = result.AddDays(-1);
        return result;
    }
}
