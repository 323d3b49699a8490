/*
 * Lazily created singleton that holds audio volumes, a day/night flag, a tip counter and a bitmask
 * of owned role ids, each stored under its own PlayerPrefs key. LoadSetting reads the volumes and
 * the flag and passes the volumes to SoundManager. The tip count and the role mask are read on
 * first use.
 */
using Zalvinix.SweetBall;
using UnityEngine;

public class SettingManager
{
    private static SettingManager mInstance;

    public static SettingManager instance {
        get {
            if (mInstance == null)
            {
                mInstance = new SettingManager();
            }
            return mInstance;
        }
    }


    public float mMusicVol { get; private set; }
    public float mAudioVol { get; private set; }

    public int mSun { get; private set; }
    /// <summary>
    /// -99 marks the tip count as not yet read from PlayerPrefs.
    /// </summary>
    private int mTipTimes = -99;
    private int mRoleIds = - 1;

    /// <summary>
    /// Subscribers are notified after the new day/night value has been stored.
    /// </summary>
    public System.Action HandleSunState;
    public void ShowSettingPopup()
    {
        UIManager.instance.ShowPopup("SettingPopup");
    }

    public void CloseSettingPopup()
    {
        UIManager.instance.ClosePopup("SettingPopup");
    }

    public void SetMusicVol(float val)
    {
        mMusicVol = val;
        SaveVolSet();
    }

    public void SetAudioVol(float val)
    {
        mAudioVol = val;
        SaveVolSet();
    }

    public void SetSunAndNight(int sn)
    {
        mSun = sn;
        PlayerPrefs.SetInt("sun_night", sn);

        HandleSunState?.Invoke();
    }

    private void SaveVolSet()
    {
        PlayerPrefs.SetFloat("_music", mMusicVol);
        PlayerPrefs.SetFloat("_audio", mAudioVol);
        SetSound();
    }

    public void LoadSetting()
    {
        // Defaults when nothing is stored: music 0.8, sound 1.5 and day/night 0.
        mMusicVol = PlayerPrefs.GetFloat("_music", 0.8f);
        mAudioVol = PlayerPrefs.GetFloat("_audio", 1.5f);

        mSun = PlayerPrefs.GetInt("sun_night", 0);
        SetSound();
    }

    private void SetSound()
    {
        SoundManager.instance.volumeMusic = mMusicVol;
        SoundManager.instance.volumeSound = mAudioVol;
    }

    public void ShowTipPopup()
    {
        if (mTipTimes == -99)
        {
            mTipTimes = PlayerPrefs.GetInt("_tip", 2);
        }
        // The tip shows at most the stored number of times, 2 by default, and the reduced count is
        // saved each time it shows.
        if (mTipTimes > 0)
        {
            UIManager.instance.ShowPopup("TipPopup");
            mTipTimes--;
            PlayerPrefs.SetInt("_tip", mTipTimes);
        }
    }
    public int GetRoleId()
    {
        // Role ids are bit flags, with id n as bit n-1; the default mask 1 owns id 1 only.
        if (mRoleIds <= 0)
        {
            mRoleIds = PlayerPrefs.GetInt("_roles", 1);
        }
        return mRoleIds;
    }

    public bool CheckHaveId(int id)
    {
        int iCal = 1 << (id - 1);
        return (GetRoleId() & iCal) > 0;
    }
    public void SaveRoleId(int id)
    {
        int iCal = 1 << (id - 1);
        if ((GetRoleId() & iCal) > 0)
        {
            return;
        }
        // Adding the bit works like OR because the check above ensures it is clear; mask 1 plus id
        // 3 gives 1 + 4 = 5.
        mRoleIds += iCal;
        PlayerPrefs.SetInt("_roles", mRoleIds);
    }
}
