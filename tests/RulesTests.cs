/*
 * Pins exact numbers and edge cases the game and its library rely on. These include DataManager's
 * level formulas, StringFormat's shortening, ReadFromString's handling of bad lines, arc geometry
 * and the equation solver, and ReversePolish parsing. It also covers NumericWatcher's type and
 * unknown-variable rules, each tween and TrackRunner loop type, AndroidManager's answer parsing
 * and push counter, and the salary multiplier. Most tests call the singletons directly; only the
 * salary test boots into a battle first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Zalvinix.Common.Maths;
using Zalvinix.Common.NumericWatcher;
using Zalvinix.Common.TrackDrawer;
using Zalvinix.Common.Tween;

/// <summary>The rules, branches and error paths the game and its library rest on.</summary>
public class RulesTests : GameTest
{
    [Fact]
    public void DataManager_FormulasChangeAtTheirLevelBoundaries()
    {
        var data = DataManager.instance;
        data.InitAllData();
        // Levels come in neighbouring pairs, such as 10 and 11, taken on each side of where the
        // formula changes.
        Assert.Equal(new long[] { 30, 500, 3300, 9000, 26000, 86000, 98000, 350000, 406500 },
            new[] { 1, 2, 3, 4, 5, 10, 11, 20, 21 }.Select(data.GetFrameCostByLevel));
        Assert.Equal(new long[] { 780, 2780, 20780, 28780, 180780, 182880 }, new[] { 10, 11, 20, 21, 40, 41 }.Select(data.GetAutoCostByLevel));
        Assert.Equal(new long[] { 2000, 4000, 11500, 13500, 31500, 34250 }, new[] { 4, 5, 10, 11, 20, 21 }.Select(data.GetCostCostByLevel));
        Assert.Equal(new[] { 0, 4, 7 }, new[] { 1, 2, 5 }.Select(data.GetDmgAddedByLevel));
        Assert.Equal(new long[] { 0, 390, 3960, 14640 }, new[] { 1, 2, 16, 17 }.Select(data.GetSalaryByLevel));
        Assert.Equal(new long[] { 50, 100, 200, 200 }, new[] { 1, 2, 3, 5 }.Select(data.GetLearnExpByLevel));
        Assert.Equal(new long[] { 105, 143, 486, 581 }, new[] { 10, 11, 20, 21 }.Select(data.GetBuyCostByLevel));
        Assert.Equal(new long[] { 1348, 1493, 5988, 6104, 7148, 7235, 12542, 12650 },
            new[] { 8, 9, 40, 41, 50, 51, 112, 113 }.Select(data.GetEnemyBlood));
        Assert.Equal(17.5f, data.GetEnemySkillTime(10));
        Assert.Equal(122, data.GetDropMoneyByLevel(3));
        Assert.Equal(300, data.GetUpExpByLevel(3));
        float angle;
        // 30 keeps its own frame image at 0 degrees, while 61 comes back to f_1 turned 90 degrees.
        Assert.Equal("Texture/Frame/f_30", data.GetAjaxImg(30, out angle));
        Assert.Equal(0f, angle);
        Assert.Equal("Texture/Frame/f_1", data.GetAjaxImg(61, out angle));
        Assert.Equal(90f, angle);
    }

    [Fact]
    public void StringFormat_ShortensAbove1024InStepsOf1024()
    {
        var format = StringFormat.instance;
        // A value is divided by 1024 while above 1024, and the count is truncated. 1025 gives 1K;
        // 2000000 gives 1953 then 1.9, so 1M. long.MaxValue is just under 8 times 1024 to the
        // sixth, so 7E. Negatives are left as they are.
        Assert.Equal(new[] { "1024", "1K", "1M", "-5", "7E" },
            new long[] { 1024, 1025, 2000000, -5, long.MaxValue }.Select(format.GetStringFormatLong));
        // 2049 / 1024 is 2.0009, which truncates to 2K.
        Assert.Equal("2K", format.GetStringFormatInt(2048 + 1));
    }

    [Fact]
    public void ReadFromString_SkipsABadOrRepeatedPiece_AndRefusesEmptyText()
    {
        var dict = new Dictionary<int, QuestionData>();
        // Lines are split and trimmed. "{bad}" fails to parse and the second id 1 repeats a key;
        // each is logged as one exception and skipped, keeping the first "a".
        Assert.True(GameDatas.ReadFromString("{\"id\":1,\"title\":\"a\"}\n{bad}\n{\"id\":1,\"title\":\"again\"}  \n {\"id\":2,\"title\":\"b\"}", dict));
        Assert.Equal(new[] { "a", "b" }, dict.OrderBy(p => p.Key).Select(p => p.Value.title));
        Assert.Equal(2, Log.ToString().Split("[Exception]").Length - 1);
        // Empty text returns false.
        Assert.False(GameDatas.ReadFromString("", dict));
    }

    [Fact]
    public void ArcData_SolvesTheWorkedExample_ReadsAReversedTurn_AndRefusesWhatIsNoArc()
    {
        var start = SegmentData.GetSegment(Vector3.zero);
        var track = new TrackData { segments = new[] { start, SegmentData.GetSegment(new Vector3(0f, 0f, 1f)), SegmentData.GetArc(new Vector3(1f, 0f, 1f)) } };
        // Segment 2 is the arc; the call reports its center, plane normal, swept angle and leaving
        // direction.
        Assert.True(track.GetArcData(2, out var center, out var normal, out float angle, out var outDir));
        Assert.Equal(new[] { new Vector3(1f, 0f, 0f), new Vector3(0f, 1f, 0f), new Vector3(1f, 0f, 0f) }, new[] { center, normal, outDir });
        Assert.Equal(90f, angle, 3);
        // Moving the arc's end to the other side turns the sweep into 270 degrees and the leaving
        // direction to -x.
        track.segments[2] = SegmentData.GetArc(new Vector3(1f, 0f, -1f));
        Assert.True(track.GetArcData(2, out center, out normal, out angle, out outDir));
        Assert.Equal(270f, angle, 3);
        Assert.Equal(new Vector3(-1f, 0f, 0f), outDir);
        Assert.False(track.GetArcData(0, out _, out _, out _, out _));
        Assert.False(track.GetArcData(1, out _, out _, out _, out _));
        // Segments that are not arcs are refused, and so is an arc straight after the start point.
        Assert.False(new TrackData { segments = new[] { start, SegmentData.GetArc(Vector3.one) } }.GetArcData(1, out _, out _, out _, out _));

        // Read as three rows of three coefficients and a constant, (1,0,0) satisfies 2x + 2z = 2,
        // z = 0 and y = 0. Three numbers fit no such system, and all zeros give no single answer,
        // so both return null.
        Assert.Equal(new double[] { 1, 0, 0 }, EquationCalc.CalcRoots(2, 0, 2, 2, 0, 0, 1, 0, 0, 1, 0, 0));
        Assert.Null(EquationCalc.CalcRoots(1, 2, 3));
        Assert.Null(EquationCalc.CalcRoots(0, 0, 0, 0, 0, 0));
    }

    [Fact]
    public void ReversePolish_KeepsPrecedenceParenthesesAndUnaryMinus_AndThrowsOnAMalformedExpression()
    {
        var expression = new ReversePolish("-(hp + 2) * 3 - mp / 4 + hp");
        var names = new List<string>();
        expression.GetVariables(names);
        // Each variable is listed once, in the order first met, though hp appears twice.
        Assert.Equal(new[] { "hp", "mp" }, names);
        // With no variable getter set, evaluation throws InvalidOperationException.
        Assert.Throws<InvalidOperationException>(() => expression.Calculate());
        expression.variableGetterFunction = name => name == "hp" ? 1 : 8;
        // hp 1, mp 8: -(1+2)*3 = -9, 8/4 = 2, and -9 - 2 + 1 = -10.
        Assert.Equal(-10.0, expression.Calculate());
        // Division is not integer: 10 / 4 is 2.5.
        Assert.Equal(2.5, new ReversePolish("10 / 4").Calculate());
        foreach (var bad in new[] { "1 +", "(1", "1)", "2 3", "* 2", "1 # 2", "" })
        {
            Assert.Throws<FormatException>(() => new ReversePolish(bad).Calculate());
        }
    }

    class Holder : INumericHolder
    {
        /// <summary>
        /// The empty accessors mean this holder never notifies; it is only read through CheckRule.
        /// </summary>
        public event OnValueChangedDelegate onValueChange { add { } remove { } }
        [NumericVariable("name")] public string name { get; set; }
        [NumericVariable("speed")] public float speed { get; set; } = 2f;
    }

    class Rule : IRule
    {
        public ReversePolish statement1 { get; set; }
        public eCompareOperation operation { get; set; }
        public ReversePolish statement2 { get; set; }
        public bool removeOnComplete { get; set; }
        public void OnCompleteChanged(bool completed) { }
    }

    [Fact]
    public void NumericWatcher_ReadsOnlyNumbers_AndAnUnknownVariableIsNeverTrue()
    {
        var watcher = new NumericWatcher();
        var holder = new Holder();
        Assert.True(watcher.AddNumericHolder(holder));
        // Adding succeeds even though the string property is rejected and logged; the second add
        // of the same holder returns false.
        Assert.False(watcher.AddNumericHolder(holder));
        Assert.Contains("Invalid numeric type 'String'", Log.ToString());
        Assert.True(watcher.CheckRule(new Rule { statement1 = new ReversePolish("speed"), operation = eCompareOperation.EQ, statement2 = new ReversePolish("2") }));
        // An unknown variable makes a rule false even with LT, and a malformed "speed +" is false
        // with NEQ instead of throwing.
        Assert.False(watcher.CheckRule(new Rule { statement1 = new ReversePolish("power"), operation = eCompareOperation.LT, statement2 = new ReversePolish("2") }));
        Assert.False(watcher.CheckRule(new Rule { statement1 = new ReversePolish("speed +"), operation = eCompareOperation.NEQ, statement2 = new ReversePolish("2") }));
        Assert.True(watcher.DeleteNumericHolder(holder));
        Assert.False(watcher.DeleteNumericHolder(holder));
    }

    [Fact]
    public void PropTween_EachLoopTypeAndSpeedControl()
    {
        var tween = new FloatTween();
        tween.SetDuration(0f, 1f, 1f, eLoopType.Once);
        Assert.Equal(eUpdateReturn.Update, tween.Update(0.5f));
        Assert.Equal(0.5f, tween.value);
        // The 0.6 s overshoot clamps to 1 and reports Finished; further updates report NoUpdate.
        Assert.Equal(eUpdateReturn.Finished, tween.Update(0.6f));
        Assert.Equal(1f, tween.value);
        Assert.Equal(eUpdateReturn.NoUpdate, tween.Update(0.1f));

        tween.SetDuration(0f, 1f, 1f, eLoopType.Back);
        // Back goes out and returns over 2 s: 1.5 s is 0.5 on the way back, and 2.1 s finishes at
        // 0.
        tween.Update(1.5f);
        Assert.Equal(0.5f, tween.value);
        Assert.Equal(eUpdateReturn.Finished, tween.Update(0.6f));
        Assert.Equal(0f, tween.value);

        tween.SetDuration(0f, 1f, 1f, eLoopType.Loop);
        tween.Update(1.25f);
        Assert.Equal(0.25f, tween.value);
        // Loop wraps 1.25 to 0.25 and never finishes, even after a 10 s step.
        Assert.Equal(eUpdateReturn.Update, tween.Update(10f));

        tween.SetDuration(0f, 1f, 1f, eLoopType.PingPong);
        tween.Update(1.25f);
        // PingPong at 1.25 s is 0.25 into the return, so 0.75; at 2.25 s it is 0.25 into the next
        // outward leg.
        Assert.Equal(0.75f, tween.value);
        tween.Update(1f);
        Assert.Equal(0.25f, tween.value, 4);

        // At speed 2 each leg of length 1 takes 0.5 s, so 0.75 s is 0.25 s into the return: 0.5.
        tween.SetSpeed(0f, 1f, 2f, eLoopType.PingPong);
        tween.Update(0.5f);
        tween.Update(0.25f);
        Assert.Equal(0.5f, tween.value);

        var vector = new Vector3Tween();
        vector.SetSpeed(Vector3.zero, new Vector3(10f, 0f, 0f), 4f, eLoopType.Once);
        vector.Update(1f);
        Assert.Equal(new Vector3(4f, 0f, 0f), vector.value);
        // Speed 4 gives 4 after 1 s; 2 more seconds would reach 12, so it clamps at 10 and
        // finishes.
        Assert.Equal(eUpdateReturn.Finished, vector.Update(2f));
        Assert.Equal(new Vector3(10f, 0f, 0f), vector.value);

        var color = new ColorTween();
        color.SetSpeed(Color.white, Color.magenta, 1f, eLoopType.Once);
        // A single 0.01 s step already finishes and lands on magenta.
        Assert.Equal(eUpdateReturn.Finished, color.Update(0.01f));
        Assert.Equal(Color.magenta, color.value);
    }

    [Fact]
    public void TrackRunner_LoopTypesAndFlips()
    {
        var track = new TrackData { segments = new[] { SegmentData.GetSegment(Vector3.zero), SegmentData.GetSegment(new Vector3(10f, 0f, 0f)) } };
        var expected = new Dictionary<TrackRunner.eLoopType, (float, float, bool)>
        {
            { TrackRunner.eLoopType.Once, (5f, 10f, false) },
            { TrackRunner.eLoopType.Back, (5f, 0f, false) },
            { TrackRunner.eLoopType.PingPong, (5f, 5f, true) },
            { TrackRunner.eLoopType.BackPingPong, (5f, 5f, true) },
            { TrackRunner.eLoopType.Loop, (5f, 5f, true) },
            { TrackRunner.eLoopType.BackLoop, (5f, 5f, true) },
        };
        foreach (var pair in expected)
        {
            // The track is 10 long at speed 10, so one pass takes 1 s; only the Loop run sets
            // flipX, which mirrors x to negative.
            var runner = new TrackRunner { tracks = new[] { track }, speed = 10f, flipX = pair.Key == TrackRunner.eLoopType.Loop };
            int finishes = 0;
            runner.onFinish += r => finishes++;
            Assert.True(runner.Play(0, pair.Key));
            EngineHost.Run(0.5f, 0.05f);
            float sign = runner.flipX ? -1f : 1f;
            Assert.Equal(sign * pair.Value.Item1, runner.position.x, 1);
            EngineHost.Run(1f, 0.05f);
            // By 1.5 s, Once ends at 10 and Back at 0, both stopped. The others are at 5 and still
            // playing, and every type has raised onFinish once.
            Assert.Equal(sign * pair.Value.Item2, runner.position.x, 1);
            Assert.Equal(pair.Value.Item3, runner.isPlaying);
            Assert.Equal(1, finishes);
            runner.Stop();
        }
        // Index 1 is refused because only one track exists.
        Assert.False(new TrackRunner { tracks = new[] { track } }.Play(1, TrackRunner.eLoopType.Once));

        // A run that ends rests at the end it reached, on frames that overshoot it.
        var bend = new TrackData { segments = new[] { SegmentData.GetSegment(new Vector3(1f, 2f, 0f)), SegmentData.GetSegment(new Vector3(10f, 0f, 0f)), SegmentData.GetSegment(new Vector3(0f, 5f, 0f)) } };
        var arc = SegmentData.GetArc(new Vector3(10f, 10f, 0f));
        arc.speedControl = eSpeedControl.SpecifiedDuration;
        arc.duration = 2f;
        var quarter = new TrackData { segments = new[] { new SegmentData { p2 = new Vector3(-1f, 0f, 0f) }, arc } };
        var runs = new[]
        {
            (bend, 7f, TrackRunner.eLoopType.Once, new Vector3(11f, 7f, 0f)),
            (bend, 10f, TrackRunner.eLoopType.Back, new Vector3(1f, 2f, 0f)),
            (quarter, 1f, TrackRunner.eLoopType.Once, new Vector3(10f, 10f, 0f)),
        };
        foreach (var (data, speed, loop, end) in runs)
        {
            var runner = new TrackRunner { tracks = new[] { data }, speed = speed };
            Assert.True(runner.Play(0, loop));
            // 0.3 s frames pass the arc's 2 s end at 2.1 s; the bend runs take about 2.14 s at
            // speed 7 and 1.5 s at speed 10.
            EngineHost.Run(3f, data == quarter ? 0.3f : 0.1f);
            Assert.False(runner.isPlaying);
            Assert.True(Vector3.Distance(end, runner.position) < 0.01f, runner.position.ToString());
        }
    }

    [Fact]
    public void AndroidManager_OnlyTrueCounts_OneShotHandlersDrop_AndThePushCounterWraps()
    {
        var android = AndroidManager.GetInstance();
        var results = new List<string>();
        android.ShowVideoAD(ok => results.Add("video " + ok));
        // Only "true" counts, and the handler is dropped after its first answer, so the later
        // "true" adds nothing.
        android.FinishVideoCallBack("yes");
        android.FinishVideoCallBack("true");
        android.VideoAdsIsReady(ok => results.Add("ready " + ok));
        android.VideoReadyStateCall("false");
        android.VideoReadyStateCall("true");
        bool notReady = false;
        android.VideoIsNotReady = () => notReady = true;
        // A "false" readiness answer calls VideoIsNotReady; a "true" one goes on to show the ad
        // with the given "3".
        android.ShowVideoAds_Down("3", ok => results.Add("down " + ok));
        android.VideoAdsIsReadyCallback("false");
        Assert.True(notReady);
        android.VideoAdsIsReadyCallback("true");
        Assert.Contains("[Android] ShowAds(WatchVideoCallback, 14, 3)", Log.ToString());
        // This handler is not dropped: both answers add "down True".
        android.WatchVideoCallback("true");
        android.WatchVideoCallback("true");
        android.Payment("gem", item => results.Add("paid " + item));
        android.PaymentSuccess("gem");
        Assert.Equal(new[] { "video False", "ready False", "down True", "down True", "paid gem" }, results);

        PlayerPrefs.SetInt("Push", 4);
        // The counter goes from 4 to 1 and from 2 to 3.
        android.Push("a");
        Assert.Equal(1, PlayerPrefs.GetInt("Push"));
        PlayerPrefs.SetInt("Push", 2);
        android.Push("b");
        Assert.Equal(3, PlayerPrefs.GetInt("Push"));
    }

    [Fact]
    public void SalaryMultiplier_FallsAsHoursGrow_AndAFullDaySaysSo()
    {
        // RawText reads the labels whether or not the confirm is shown.
        ToBattle();
        // Counts are paired on each side of each step: 5 and 7 both give 6, 8 and 11 give 5, 12
        // and 17 give 4, and 18 and 24 give 3.
        var counts = new[] { 1, 2, 3, 4, 5, 7, 8, 11, 12, 17, 18, 24 };
        var multipliers = new[] { 10, 9, 8, 7, 6, 6, 5, 5, 4, 4, 3, 3 };
        for (int i = 0; i < counts.Length; i++)
        {
            ConfirmMannager.instance.ShowSalaryConfirm(100, counts[i]);
            Assert.Equal(multipliers[i] + "倍领取", RawText("TxtSalaryMult"));
        }
        // At 24, the last count, the value carries the "(已满)" marker.
        Assert.Equal("100(已满)", RawText("TxtSalaryValue"));
    }
}
