/*
 * Provides one shared instance, created on the first read of instance; it holds nothing else.
 */
using UnityEngine;

public class GameConst
{
    private static GameConst mInstance = null;

    public static GameConst instance
    {
        get
        {
            if(mInstance==null)
            {
                mInstance = new GameConst();
            }

            return mInstance;
        }
    }
}
