/*
 * Shortens a number in steps of 1024 and adds a unit suffix, through one lazily created shared
 * instance.
 */
using UnityEngine;

public class StringFormat
{
    private static StringFormat mInstance = null;
    private string[] mArrayStr = new string[]
    {
        "",
        "K",
        "M",
        "G",
        "T",
        "P",
        "E",
        "z",
    };
    public static StringFormat instance
    {
        get
        {
            if(mInstance==null)
            {
                mInstance = new StringFormat();
            }

            return mInstance;
        }
    }
    public string GetStringFormatInt(int value)
    {
        return GetStringFormatLong(value);
    }

    public string GetStringFormatLong(long value)
    {
        int num = 0;

        // Example: 2,000,000 shifts to 1953 and then to 1, giving "1M". The test is strictly
        // greater, so 1024 stays "1024", and values at or below it, including negatives, pass
        // unchanged.
        while(value>1024)
        {
            value >>= 10;
            ++num;
        }

        if(num>=mArrayStr.Length)
        {
            num = mArrayStr.Length - 1;
        }

        return string.Format("{0}{1}", value, mArrayStr[num]);
    }
}
