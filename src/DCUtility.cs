/*
 * Static helpers that draw random numbers after reseeding Unity's shared generator on every call,
 * and that send the Android activity to the background.
 */
using UnityEngine;

public class DCUtility
{
    public static int RandomRange(int min, int max)
    {
        // Reseeding changes the global UnityEngine.Random state, which also affects any other code
        // drawing from it; the seed mixes the clock ticks with a draw from the current state.
        UnityEngine.Random.seed = (int)System.DateTime.Now.Ticks ^ UnityEngine.Random.Range(int.MinValue, int.MaxValue);
        return UnityEngine.Random.Range(min, max);
    }

    public static float RandomRange(float min, float max)
    {
        UnityEngine.Random.seed = (int)System.DateTime.Now.Ticks ^ UnityEngine.Random.Range(int.MinValue, int.MaxValue);
        return UnityEngine.Random.Range(min, max);
    }

	public static void minimizeApp()
	{
		try {
			AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
			// If any JNI step throws, the error is logged and the application quits instead.
			currentActivity.Call<bool>("moveTaskToBack", true);
		}catch(System.Exception e)
		{
			Debug.LogError("Minimize app failed");
			Debug.LogError(e.Message);
			Application.Quit();
		}
	}
}
