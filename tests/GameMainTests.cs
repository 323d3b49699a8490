/*
 * Checks the GameMain scene on a fresh world from GameTest. It covers how the canvas scaler picks
 * width or height from the screen shape, which roots hold the first window and popup, and the
 * volumes SoundManager starts with. It also drives SettingManager's volume, day-night, tip, role
 * and popup calls, reading the printed log to see what audio played.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zalvinix.SweetBall;

/// <summary>The other start, the scene that holds GameMain, and the settings it loads.</summary>
public class GameMainTests : GameTest
{
    [Fact]
    public void GameMain_FitsTheScaler_LoadsSettings_AndOpensItsWindowAndPopup()
    {
        // A 1080 by 2400 screen is narrower for its height than the 1080 by 1920 GameTest sets,
        // and here the scaler matches width (0).
        Screen.SetResolution(1080, 2400, true);
        Start("GameMain");
        Type("wait 0.5");
        Assert.Equal(0f, Get<CanvasScaler>().matchWidthOrHeight);
        // The window and the popup each sit two levels below their root, so the grandparent's name
        // shows which root took them.
        Assert.Equal("WindowRoot", Find("MianWindow").transform.parent.parent.name);
        Assert.Equal("PopupRoot", Find("UIStartPopup").transform.parent.parent.name);
        Assert.NotNull(Find("Mask"));
        // The prefs file is new for each test, so these are the volumes the settings load when
        // nothing has been saved.
        Assert.Equal(0.8f, SoundManager.instance.volumeMusic);
        Assert.Equal(1.5f, SoundManager.instance.volumeSound);
    }

    [Fact]
    public void GameMain_MatchesHeightOnAWiderScreen()
    {
        // At 1536 by 2048 the screen is wider for its height, and the scaler switches to matching
        // height (1).
        Screen.SetResolution(1536, 2048, true);
        Start("GameMain");
        Assert.Equal(1f, Get<CanvasScaler>().matchWidthOrHeight);
    }

    [Fact]
    public void Settings_VolumesReachTheSoundManagerAndPersist_DayNight_TipLimit_Roles_AndThePopup()
    {
        Start("GameMain");
        Type("wait 0.5");
        var settings = SettingManager.instance;
        settings.SetMusicVol(0.3f);
        settings.SetAudioVol(0.5f);
        SoundManager.instance.PlayMusic("rest");
        SoundManager.instance.PlayAudio("box", 0.5f);
        Type("wait 0.1");
        Assert.Contains("[AudioSource] Play rest volume 0.3 loop", Log.ToString());
        // The one-shot asks for 0.5 and the audio volume is 0.5, so the log shows their product,
        // 0.25; music plays at the plain 0.3.
        Assert.Contains("[AudioSource] PlayOneShot box volume 0.25", Log.ToString());
        settings.SetMusicVol(0.6f);
        // The new music volume reaches the playing AudioSource at once, not only on the next
        // PlayMusic.
        Assert.Equal(0.6f, GameObject.Find("SoundManager").GetComponent<AudioSource>().volume);
        Assert.Equal(new[] { 0.6f, 0.5f }, new[] { PlayerPrefs.GetFloat("_music"), PlayerPrefs.GetFloat("_audio") });

        int sunChanges = 0;
        settings.HandleSunState = () => sunChanges++;
        settings.SetSunAndNight(1);
        Assert.Equal(new[] { 1, 1, 1 }, new[] { settings.mSun, PlayerPrefs.GetInt("sun_night"), sunChanges });

        // Only the first two calls show TipPopup; after the third, "_tip" reads 0.
        for (int i = 0; i < 3; i++)
        {
            settings.ShowTipPopup();
            Type("wait 0.1");
            Assert.Equal(i < 2, Find("TipPopup") != null);
            UIManager.instance.ClosePopup("TipPopup");
        }
        Assert.Equal(0, PlayerPrefs.GetInt("_tip"));

        Assert.True(settings.CheckHaveId(1));
        Assert.False(settings.CheckHaveId(3));
        settings.SaveRoleId(3);
        Assert.True(settings.CheckHaveId(3));
        // Adding id 3 to a set that already held id 1 stores 5.
        Assert.Equal(5, PlayerPrefs.GetInt("_roles"));

        // UIStartPopup also brings a Mask, so it is closed first; the final null Mask then checks
        // SettingPopup's own mask alone.
        UIManager.instance.ClosePopup("UIStartPopup");
        settings.ShowSettingPopup();
        Type("wait 0.3");
        Assert.NotNull(Find("SettingPopup"));
        Assert.NotNull(Find("Mask"));
        settings.CloseSettingPopup();
        Type("wait 0.3");
        Assert.Null(Find("SettingPopup"));
        Assert.Null(Find("Mask"));
    }
}
