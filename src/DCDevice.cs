using UnityEngine;

public class DCDevice : DCBase
{
    public static bool isStrongDevice()
    {
        if (PlayerPrefs.HasKey ("isStrongDevice")) {
            return PlayerPrefs.GetInt ("isStrongDevice") > 0;
        }

        bool rtn = true;
        #if UNITY_IPHONE
            #if UNITY_3_5 || UNITY_4_1 || UNITY_4_2 || UNITY_4_3 // Unity3.5/4.1/4.2/4.3
            #else
        switch (SystemInfo.deviceGeneration)
        {
            case DeviceGeneration.GenerationiPhone:
            case DeviceGeneration.GenerationiPhone3GS:
            case DeviceGeneration.GenerationiPodTouch1Gen:
            case DeviceGeneration.GenerationiPodTouch2Gen:
            case DeviceGeneration.GenerationiPodTouch3Gen:
            case DeviceGeneration.GenerationiPhone4:
                rtn = false;
                break;
        }
            #endif
        #elif UNITY_ANDROID
        if (SystemInfo.systemMemorySize < 1024)
        {
            rtn = false;
        }
        #endif
        PlayerPrefs.SetInt ("isStrongDevice", rtn?1:0);
        return rtn;
    }
}
