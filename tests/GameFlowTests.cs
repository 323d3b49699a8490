/*
 * Runs the game end to end through the example host, one scenario per test. Tests write a save
 * into PlayerPrefs when they need one. They start the LoadGame scene or reach battle with
 * ToBattle, then pass Type scripts of wait, click and drag lines. They check found objects, shown
 * texts, the money, DataManager state and the log that the stubbed SDKs print. A second boot goes
 * through EngineHost.Reset and Scenes.Register, and the quit test runs the built game as a child
 * process.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>What the game does, from the first scene on, through the example host.</summary>
public class GameFlowTests : GameTest
{
    /// <summary>
    /// Stores a save as JSON under saveData: 16 empty bag slots (level 0), no salary entries and
    /// tech levels of 1. nextSalaryTime is in seconds since 1970, as the salary test computes it.
    /// </summary>
    static void Save(long money, int dungeon, int knoLevel = 1, long nextSalaryTime = 0)
    {
        var data = new DataManager.GameFileData
        {
            mMoney = money, mDungLevel = dungeon, mNextSalaryTime = nextSalaryTime,
            mBagsLevel = Enumerable.Repeat(0, 16).ToList(), mSalary = new List<long>(),
            mKData = new DataManager.KnoFileData { mKnoLevel = knoLevel },
            mTData = new DataManager.TecFileData { mFrameLevel = 1, mAutoLevel = 1, mCostLevel = 1 },
        };
        PlayerPrefs.SetString("saveData", JsonUtility.ToJson(data, true));
    }

    [Fact]
    public void Boot_ReadsTheSave_SetsUpSound_LoadsQuestions_ThenOpensTheMenu()
    {
        Save(4321, 3);
        // Half a second after LoadGame, the saved money and dungeon must be back, the question
        // bank loaded, the menu up and the rest music playing.
        Start("LoadGame");
        Type("wait 0.5");
        Assert.Equal(4321, Money());
        Assert.Equal(3, DataManager.instance.GetDungLevel());
        Assert.NotNull(GameDatas.instance.GetQuestionRandom());
        Assert.NotNull(Get<MenuManager>());
        Assert.Contains("[AudioSource] Play rest volume", Log.ToString());
    }

    [Fact]
    public void Menu_Start_HidesTheButton_TypesTheIntroOnce_ThenLoadsBattle()
    {
        Start("LoadGame");
        // With no _type_desc key, the intro is typed: 1 to 10 characters after 1.5 s, more 3 s
        // later, and battle 5 s after that, with _type_desc then set to 1.
        Type("wait 0.5\nclick BtnStart\nwait 1.5");
        Assert.Null(Find("BtnStart"));
        string typed = Text("TxtIntro");
        Assert.InRange(typed.Length, 1, 10);
        Type("wait 3");
        Assert.True(Text("TxtIntro").Length > typed.Length);
        Type("wait 5");
        Assert.NotNull(Get<GameController>());
        Assert.Equal(1, PlayerPrefs.GetInt("_type_desc"));
    }

    [Fact]
    public void BattleEntry_ShowsTexts_AndTheTutorialOnFirstPlay_ThenStartsTheDungeon()
    {
        // With _type_desc preset, the start click leads to battle within a second.
        PlayerPrefs.SetInt("_type_desc", 1);
        Start("LoadGame");
        Type("wait 0.5\nclick BtnStart\nwait 1");
        Assert.Contains("[Android] ShowBanner(", Log.ToString());
        Assert.Contains("Play battle_music", Log.ToString());
        // A game with no save starts with 1000 money, on dungeon 1, at level 1.
        Assert.Equal(new[] { "1000", "第1关", "1级" }, new[] { Text("TxtMoney"), Text("TxtDung"), Text("TxtAjax") });
        Assert.NotNull(Find("TuPart1"));
        Assert.Null(Find("BtnTuOk"));
        // In each tutorial part the OK button is absent at first and clickable two seconds later.
        Type("wait 2\nclick BtnTuOk");
        Assert.NotNull(Find("TuPart2"));
        Assert.Null(Find("BtnTuOk"));
        // The level is started only after both parts close, and _frame_tu records the finished
        // tutorial.
        Assert.DoesNotContain("StartLevel", Log.ToString());
        Type("wait 2\nclick BtnTuOk");
        Assert.Null(Find("TuPanel"));
        Assert.Contains("[Umeng] StartLevel 1", Log.ToString());
        Assert.Equal(1, PlayerPrefs.GetInt("_frame_tu"));
    }

    [Fact]
    public void Dungeon_FiveKillsWin_PayEachKill_ThenTheNextDungeonStarts()
    {
        ToBattle();
        Type("wait 1");
        // The start banner is up at 1 s and gone by 3 s, by which time the start sound has played
        // and an enemy exists.
        Assert.NotNull(Find("ObjStart"));
        Type("wait 2");
        Assert.Null(Find("ObjStart"));
        Assert.Contains("PlayOneShot battle_start", Log.ToString());
        Assert.NotNull(Get<EnemyBase>());
        // Waits in 0.2 s steps, at most 300 (60 s of game time), until the finish event is logged.
        for (int i = 0; i < 300 && !Log.ToString().Contains("FinishLevel"); i++) { Type("wait 0.2"); }
        Assert.Contains("[Umeng] FinishLevel 1", Log.ToString());
        Assert.NotNull(Find("ObjSuccess"));
        // Each kill's drop, then the dungeon's own pay (105 * 1 + 42), saved with the raised level.
        Assert.Equal(1000 + 5 * DataManager.instance.GetDropMoneyByLevel(1) + 147, Money());
        Assert.Equal("获得147钱", Text("Toast"));
        // With 1397 saved and 147 paid for the dungeon, the five drops come to 250, which is 50
        // each at level 1.
        Assert.Contains("\"mMoney\": 1397", PlayerPrefs.GetString("saveData"));
        // Splitting on a text gives one more piece than it has matches, and each die_white also
        // matches die_, so the difference counts only the other death sounds: one per kill.
        Assert.Equal(5, Log.ToString().Split("PlayOneShot die_").Length - Log.ToString().Split("PlayOneShot die_white").Length);
        Type("wait 3.1");
        Assert.Null(Find("ObjSuccess"));
        Assert.Equal("第2关", Text("TxtDung"));
        Assert.Contains("[Umeng] StartLevel 2", Log.ToString());
    }

    [Fact]
    public void Dungeon_AStrongEnemyIsHurtAndFlashes_AndItsInfectionTimerLoses()
    {
        // Dungeon 50 is used so that one hit leaves the enemy between 90 and 99 percent blood.
        Save(1000, 50);
        ToBattle();
        // Steps single frames, at most 150, until an enemy exists. The blood bar appears only when
        // the state turns to battle, 0.9 s later.
        for (int i = 0; i < 150 && Get<EnemyBase>() == null; i++) { EngineHost.Frame(); }
        var enemy = Get<EnemyBase>();
        Assert.Equal(battleState.enemyShow, GameController.instance.curBattleState);
        Assert.Null(Find("BarBlood"));
        Type("wait 0.9");
        Assert.Equal(battleState.battle, GameController.instance.curBattleState);
        Assert.NotNull(Find("BarBlood"));
        // Child 1 of the enemy holds the blood bar, and child 0 holds the body image that flashes.
        var blood = enemy.transform.GetChild(1).GetComponent<ProgressBar>();
        var body = enemy.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>();
        Assert.Equal(1f, blood.value);
        // Steps frames, at most 100, until the first hit. The hit must leave the body at alpha 0.6
        // and play die_white.
        for (int i = 0; i < 100 && blood.value == 1f; i++) { EngineHost.Frame(); }
        Assert.InRange(blood.value, 0.9f, 0.99f);
        Assert.Equal(0.6f, body.color.a);
        Assert.Contains("PlayOneShot die_white", Log.ToString());
        // After a direct HitChangeColor call, the body must be back to full alpha within 0.3 s.
        body.GetComponent<HitColorEffect>().HitChangeColor();
        Type("wait 0.3");
        Assert.Equal(1f, body.color.a);
        // An enemy left alive 16 s longer loses the level, with FailLevel logging the dungeon
        // number.
        Type("wait 16");
        Assert.Contains("[Umeng] FailLevel 50", Log.ToString());
        Assert.NotNull(Find("ObjLose"));
        Assert.Contains("PlayOneShot lose", Log.ToString());
    }

    [Fact]
    public void Buy_PutsAFrameInTheFirstEmptySlot_ForItsCost_UntilTheBagIsFull()
    {
        ToBattle();
        // One buy costs 20, so 1000 becomes 980 and slot 0 holds a level-1 frame.
        Type("click BtnCreate");
        Assert.Equal(1, Slot(0).itemLevel);
        Assert.Equal("1级", Slot(0).GetComponentInChildren<UnityEngine.UI.Text>().text);
        Assert.Equal(1000 - 20, Money());
        Assert.Equal("980", Text("TxtMoney"));
        // Fifteen more buys fill slots 1 to 15. The seventeenth charges nothing, leaving 1000 − 16
        // × 20 = 680, and reports a full bag.
        for (int i = 1; i < 16; i++) { Type("click BtnCreate"); }
        Assert.All(Enumerable.Range(0, 16), i => Assert.Equal(1, Slot(i).itemLevel));
        Type("click BtnCreate");
        Assert.Equal(1000 - 16 * 20, Money());
        Assert.Equal("背包已满！", Text("Toast"));
    }

    [Fact]
    public void Toast_ShortMoneyShowsForItsTime_ThenGoes()
    {
        ToBattle();
        // Leaves exactly 10 money, below the cost of 20, so the buy fails and slot 0 stays empty.
        DataManager.instance.UseMoney(Money() - 10);
        Type("click BtnCreate");
        Assert.Equal(0, Slot(0).itemLevel);
        Assert.Equal("哇，钱不够了！", Text("Toast"));
        // The toast is still shown at 1.1 s and gone by 1.3 s.
        Type("wait 1.1");
        Assert.Equal("哇，钱不够了！", Text("Toast"));
        Type("wait 0.2");
        Assert.Null(Find("Toast"));
    }

    [Fact]
    public void Drag_MergesTheSameLevel_MovesToAnEmptySlot_SwapsOtherLevels()
    {
        ToBattle();
        // Dragging slot 1 onto slot 0, both at level 1, merges them into one level-2 frame and
        // empties slot 1.
        Type("click BtnCreate\nclick BtnCreate\nclick BtnCreate\ndrag 1 0\nwait 0.5");
        Assert.Equal(new[] { 2, 0, 1 }, new[] { Slot(0).itemLevel, Slot(1).itemLevel, Slot(2).itemLevel });
        Assert.Equal("2级", Text("TxtAjax"));
        // A frame dragged to an empty slot moves there. Slot 5 (level 1) dropped on slot 0 (level
        // 2) swaps the two, and the saved bag list follows the slots.
        Type("drag 2 5");
        Assert.Equal(new[] { 0, 1 }, new[] { Slot(2).itemLevel, Slot(5).itemLevel });
        Type("drag 5 0");
        Assert.Equal(new[] { 1, 2 }, new[] { Slot(0).itemLevel, Slot(5).itemLevel });
        Assert.Equal(new List<int> { 1, 0, 0, 0, 0, 2 }, DataManager.instance.GetBagsList().Take(6).ToList());
    }

    [Fact]
    public void Auto_AsksToConfirm_PlaysAVideo_ThenBuysAndMergesWithACountdown()
    {
        ToBattle();
        Type("click BtnAuto\nwait 0.3");
        Assert.Equal("自动购买合成，时间<color=#ff0000>70</color>秒", Text("TxtAutoDesc"));
        Type("click BtnAutoCancel\nwait 0.3");
        Assert.Null(Find("AutoPopup"));
        // Confirming calls ShowVideo, which the Android stub answers on a later frame. Event 10002
        // is logged 0.1 s later.
        Type("click BtnAuto\nwait 0.3\nclick BtnAutoConfirm");
        Assert.Contains("[Android] ShowVideo(", Log.ToString());
        Type("wait 0.1");
        Assert.Contains("[Umeng] Event 10002", Log.ToString());
        // After 1.5 s the countdown shows 69s and some frame is above level 1, made by the
        // automatic merging.
        Type("wait 1.5");
        Assert.Null(Find("AutoPopup"));
        Assert.Equal("69s", Text("TxtAutoTime"));
        Assert.Contains(DataManager.instance.GetBagsList(), level => level > 1);
        // While the auto run lasts, a click only shows a toast. After 70 s the countdown reads 0s
        // and the popup can be opened again.
        Type("click BtnAuto");
        Assert.Equal("正在全自动", Text("Toast"));
        Type("wait 70");
        Assert.Equal("0s", Text("TxtAutoTime"));
        Type("click BtnAuto\nwait 0.3");
        Assert.NotNull(Find("BtnAutoConfirm"));
    }

    [Fact]
    public void Salary_PaysAnEntryAnHour_ClaimedOnceOrMultipliedAfterAVideo()
    {
        ToBattle();
        Type("click BtnSalary");
        Assert.Equal("您当前还没有工资", Text("Toast"));

        // The second boot loads knowledge level 2 with the next salary due 9000 seconds (two and a
        // half hours) ago. Now goes through ToString and Parse, dropping fractions of a second,
        // and ticks divided by ten million give whole seconds.
        EngineHost.Reset();
        Scenes.Register();
        Save(1000, 1, 2, System.DateTime.Parse(System.DateTime.Now.ToString()).Subtract(new System.DateTime(1970, 1, 1)).Ticks / 10000000 - 9000);
        ToBattle();
        // Three entries of 390 make 1170, shown as 1K for 3 hours. The plain claim adds all of it
        // and empties the list.
        Assert.Equal(new List<long> { 390, 390, 390 }, DataManager.instance.GetSalaryList());
        Assert.Equal("1K", Text("TxtSalary"));
        Type("click BtnSalary\nwait 0.3");
        Assert.Equal("1K(3小时)", Text("TxtSalaryValue"));
        Assert.Equal("8倍领取", Text("TxtSalaryMult"));
        Type("click BtnSalaryCancel\nwait 0.3");
        Assert.Null(Find("SalaryPopup"));
        int money = Money();
        Type("click BtnSalary\nwait 0.3\nclick BtnAward\nwait 0.3");
        Assert.Equal(money + 1170, Money());
        Assert.Equal("0", Text("TxtSalary"));
        Assert.Null(Find("SalaryPopup"));

        // One new entry of 390 claimed after the video must add ten times it, 3900, and leave no
        // entries.
        DataManager.instance.AddSalary();
        Type("click BtnSalary\nwait 0.3\nclick BtnMultAward\nwait 0.5");
        Assert.Equal(money + 1170 + 10 * 390, Money());
        Assert.Empty(DataManager.instance.GetSalaryList());
    }

    [Fact]
    public void Tech_UpgradesCostMoney_AndRaiseFrameAutoAndCostLevels()
    {
        ToBattle();
        // Two buys leave 960. Skill3Up costs 200 and lowers the shown buy cost from 20 to 19.
        Type("click BtnCreate\nclick BtnCreate\nclick BtnTabTec\nclick BtnSkill3Up");
        Assert.Equal(960 - 200, Money());
        Assert.Equal("Lv.2", Text("TxtSkill3Lv"));
        Assert.Equal("19", RawText("TxtBuyCost"));
        // Skill1Up costs 30 and raises both level-1 frames to level 2. A level-2 frame then costs
        // 29.
        Type("click BtnSkill1Up");
        Assert.Equal(760 - 30, Money());
        Assert.Equal("Lv.2", Text("TxtSkill1Lv"));
        Assert.Equal(new[] { 2, 2, 0 }, new[] { Slot(0).itemLevel, Slot(1).itemLevel, Slot(2).itemLevel });
        Assert.Equal(29, DataManager.instance.GetBuyCostByLevel(2));
        // Skill2Up costs 150 and lengthens the auto time from 70 to 72 seconds.
        Type("click BtnSkill2Up");
        Assert.Equal(730 - 150, Money());
        Assert.Equal("Lv.2", Text("TxtSkill2Lv"));
        Assert.Equal(72, DataManager.instance.GetCurAutoTime());
    }

    [Fact]
    public void Knowledge_LearnAddsExperience_LevelsRaiseDamageAndSalary_ThenRestUntilTheNextLearn()
    {
        ToBattle();
        Type("click BtnTabKno");
        Assert.Equal("本次学习将增加50知识", Text("TxtTip"));
        // Learning gives 50 of the 100 needed and hides the button for a 361-second rest, which
        // reads 359 two seconds later.
        Type("click BtnLearn");
        Assert.Equal("获得50知识", Text("Toast"));
        Assert.Equal("50/100", Text("TxtExpValue"));
        Assert.Null(Find("BtnLearn"));
        Assert.Equal("休息时间还有:361秒", Text("TxtRest"));
        Type("wait 2");
        Assert.Equal("休息时间还有:359秒", Text("TxtRest"));
        // 50 plus 60 makes 110: level 2, with 10 carried toward 200. The texts are read after
        // switching tabs away and back.
        DataManager.instance.AddKnoExp(60);
        Type("click BtnTabBag\nclick BtnTabKno");
        Assert.Equal(new[] { "2", "10/200", "4%", "390/小时" }, new[] { Text("TxtKnoLv"), Text("TxtExpValue"), Text("TxtDmg"), Text("TxtKnoSalary") });
        Assert.Equal(96 + 4, DataManager.instance.GetAjaxDmg());
    }

    [Fact]
    public void Events_FindSearches_ThenAQuizOrAnEventRewards()
    {
        var bank = new Dictionary<int, QuestionData>();
        // The question file is read here so that each shown question's right answer can be looked
        // up by its title.
        GameDatas.ReadFromString(File.ReadAllText(Application.streamingAssetsPath + "/Datas/question.json"), bank);
        ToBattle();
        Type("click BtnTabEvent\nclick BtnFind");
        Assert.NotNull(Find("ObjTip"));
        Assert.Null(Find("BtnFind"));
        Assert.Contains("[Umeng] Event 10001", Log.ToString());
        bool right = false, wrong = false, eventSeen = false;
        // Searches up to 30 times, 5.1 s each, until a right answer, a wrong answer and an event
        // have all been seen. Only the first quiz is answered right.
        for (int i = 0; i < 30 && !(right && wrong && eventSeen); i++)
        {
            if (i > 0) { Type("click BtnFind"); }
            Type("wait 5.1");
            Assert.Null(Find("ObjTip"));
            int money = Money();
            long knowledge = DataManager.instance.GetGameKnoData().curExp;
            if (Find("TxtAnswerDesc") != null)
            {
                var question = bank.Values.First(q => q.title == Text("TxtAnswerDesc"));
                // answer is 1-based, so 2 picks select2. The button showing that text gives its
                // index.
                string answer = new[] { question.select1, question.select2, question.select3, question.select4 }[question.answer - 1];
                int index = Enumerable.Range(1, 4).First(n => Text("TxtAnswer" + n) == answer);
                if (!right)
                {
                    Type("click BtnAnswer" + index);
                    Assert.Equal("棒棒棒，回答正确！", Text("Toast"));
                    Assert.True(Money() > money);
                    right = true;
                }
                else
                {
                    // index % 4 + 1 clicks the next button, so a right answer on button 4 clicks
                    // button 1. A wrong answer logs a ShowInsert call.
                    Type("click BtnAnswer" + (index % 4 + 1));
                    Assert.Equal("回答错误喽！", Text("Toast"));
                    Assert.Contains("[Android] ShowInsert(", Log.ToString());
                    wrong = true;
                }
                Type("wait 0.3");
                Assert.Null(Find("TxtAnswerDesc"));
            }
            else
            {
                string kind = Text("TxtEvent1");
                Assert.Contains(kind, new[] { "一本古书", "群众献爱心", "无字天书" });
                Type("click BtnEventOk\nwait 0.3");
                Assert.Null(Find("TxtEvent1"));
                // The event 群众献爱心 must raise money, and the other two must raise knowledge.
                Assert.True(kind == "群众献爱心" ? Money() > money : DataManager.instance.GetGameKnoData().curExp > knowledge);
                eventSeen = true;
            }
            Assert.NotNull(Find("BtnFind"));
        }
        Assert.True(right && wrong && eventSeen);
    }

    [Fact]
    public void Tabs_SwitchBetweenTheBagTechKnowledgeAndEventPanels()
    {
        ToBattle();
        var panels = new[] { "BagPanel", "TecPanel", "KnoPanel", "EventPanel" };
        var marks = new[] { "BagSelected", "TecSelected", "KnoSelected", "EveSelected" };
        var tabs = new[] { "BtnTabBag", "BtnTabTec", "BtnTabKno", "BtnTabEvent" };
        // Visits every tab and then revisits two. Only the shown tab's panel and mark may exist
        // each time.
        foreach (int shown in new[] { 0, 1, 2, 3, 0, 2 })
        {
            Type("click " + tabs[shown]);
            for (int i = 0; i < 4; i++)
            {
                Assert.Equal(i == shown, Find(panels[i]) != null);
                Assert.Equal(i == shown, Find(marks[i]) != null);
            }
        }
    }

    [Fact]
    public void Progress_SurvivesARestart()
    {
        ToBattle();
        // The money, the merged bag, the auto level and the level text must all come back after a
        // second boot.
        Type("click BtnCreate\nclick BtnCreate\ndrag 1 0\nwait 0.5\nclick BtnTabTec\nclick BtnSkill2Up");
        int money = Money();
        EngineHost.Reset();
        Scenes.Register();
        ToBattle();
        Assert.Equal(money, Money());
        Assert.Equal(new[] { 2, 0 }, new[] { Slot(0).itemLevel, Slot(1).itemLevel });
        Assert.Equal(2, DataManager.instance.GetGameTecData().autoLevel);
        Assert.Equal("2级", Text("TxtAjax"));
    }

    [Fact]
    public void Quit_EscapeAsksTheSdk_WhichAnswersUnityQuit_AndTheGameEnds()
    {
        // Runs the built game, reading commands from standard input, with UNITY_PLAYERPREFS set to
        // a new temp file named by a fresh GUID.
        var start = new ProcessStartInfo("dotnet", "Example.dll")
        {
            WorkingDirectory = System.AppContext.BaseDirectory,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
        };
        start.Environment["UNITY_PLAYERPREFS"] = Path.Combine(Path.GetTempPath(), "quit-" + System.Guid.NewGuid().ToString("N") + ".json");
        using (var process = Process.Start(start))
        {
            // Escape must call sdkQuit, whose stubbed unityQuit answer quits the game before the
            // show line is echoed.
            process.StandardInput.Write("wait 1\nkey Escape\nwait 1\nshow\n");
            process.StandardInput.Close();
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            Assert.Contains("[Android] sdkQuit()", output);
            Assert.Contains("[Application] Quit", output);
            Assert.DoesNotContain("> show", output);
            File.Delete(start.Environment["UNITY_PLAYERPREFS"]);
        }
    }
}
