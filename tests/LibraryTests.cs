/*
 * Exercises the shared library and the platform bridge through their public calls. It covers
 * effects played through GameMain's loader, NumericWatcher rules, TrackRunner and TrainOnTrack,
 * property tweens, RatioRestrictor, the shaking camera and curve helpers, AndroidManager's calls
 * and answers, prefab and resource loading, and GameDatas lookups. Time moves only through
 * EngineHost.Frame, EngineHost.Run or the typed wait command, so each assertion sits at a known
 * clock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zalvinix.Common.Effects;
using Zalvinix.Common.Maths;
using Zalvinix.Common.NumericWatcher;
using Zalvinix.Common.Resource;
using Zalvinix.Common.TrackDrawer;
using Zalvinix.Common.Tween;
using Zalvinix.Common.UI;

/// <summary>What the library and the bridge do, through their public calls.</summary>
public class LibraryTests : GameTest
{
    /// <summary>
    /// Stepped frames land near, not on, an expected point, so positions pass when within the
    /// tolerance, 0.05 unless given; the message prints both vectors.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.05f)
    {
        Assert.True(Vector3.Distance(expected, actual) <= tolerance, "expected " + expected + " but was " + actual);
    }

    /// <summary>
    /// Unlike Find, this also finds hidden objects, such as a delayed effect that is still
    /// inactive; First throws if no object has the name.
    /// </summary>
    static GameObject Named(string name) { return EngineHost.objects.First(go => go.name == name); }

    [Fact]
    public void Effects_PlayThroughGameMainsLoader_StopAfterTheirDuration_AndAreCached()
    {
        // The registered prefab lets "Hit" load, and its Animation gives PlayEffectAnimation
        // something to play.
        EngineHost.RegisterPrefab("Effect/Hit", () => { var go = new GameObject("Hit"); go.AddComponent<Animation>(); return go; });
        Start("GameMain");
        Type("wait 0.5");
        var effects = EffectManager.instance;
        var finished = new List<(int, bool)>();
        var node = new GameObject("Node").transform;
        node.localPosition = new Vector3(5f, 0f, 0f);
        // Position attach places the effect at the node's position, (5,0,0), when it starts.
        int id = effects.PlayEffect("Hit", node, EffectManager.eAttachType.Position, (i, manual) => finished.Add((i, manual)));
        var fx = Named("Hit(Clone)");
        var holder = fx.transform.parent;
        Assert.True(fx.activeSelf);
        Near(new Vector3(5f, 0f, 0f), fx.transform.position);
        Assert.True(effects.PlayEffectAnimation(id, "burst"));
        Assert.Contains("[Animation] Play burst", Log.ToString());
        // Still playing at 3.9 s and stopped at 4.1 s. The timed end reports manual false, and the
        // clone is destroyed, which Unity's overloaded == shows as null.
        Type("wait 3.9");
        Assert.True(effects.IsPlaying(id));
        Type("wait 0.2");
        Assert.False(effects.IsPlaying(id));
        Assert.Equal(new[] { (id, false) }, finished);
        Assert.True(fx == null);

        // With a 1 s delay the clone exists at once under the same holder as the first effect, but
        // stays inactive at 0.5 s. It turns active by 1.1 s at the given point, and StopEffect
        // reports manual true.
        int delayed = effects.PlayEffect(1f, "Hit", new Vector3(1f, 2f, 3f), (i, manual) => finished.Add((i, manual)));
        fx = Named("Hit(Clone)");
        Assert.Same(holder, fx.transform.parent);
        Type("wait 0.5");
        Assert.False(fx.activeSelf);
        Type("wait 0.6");
        Assert.True(fx.activeSelf);
        Near(new Vector3(1f, 2f, 3f), fx.transform.position);
        effects.StopEffect(delayed);
        Assert.Equal((delayed, true), finished.Last());

        // A name with no prefab logs the failure and calls back straight away with manual false;
        // the id never counts as playing.
        int missing = effects.PlayEffect("Missing", Vector3.zero, (i, manual) => finished.Add((i, manual)));
        Assert.Contains("Fail to load effect Effect :Missing", Log.ToString());
        Assert.Equal((missing, false), finished.Last());
        Assert.False(effects.IsPlaying(missing));

        var mover = new GameObject("Mover").transform;
        // Follow keeps tracking the node after the start: moving the node to (0,7,0) brings the
        // effect there one frame later.
        effects.PlayEffect("Hit", mover, EffectManager.eAttachType.Follow);
        mover.localPosition = new Vector3(0f, 7f, 0f);
        Type("wait 0.1");
        Near(new Vector3(0f, 7f, 0f), EngineHost.objects.Last(go => go.name == "Hit(Clone)").transform.position);
        // A Child effect whose parent is destroyed during its 1 s delay never plays on; it ends
        // with manual false.
        int orphan = effects.PlayEffect(1f, "Hit", mover, EffectManager.eAttachType.Child, (i, manual) => finished.Add((i, manual)));
        UnityEngine.Object.Destroy(mover.gameObject);
        Type("wait 1.1");
        Assert.False(effects.IsPlaying(orphan));
        Assert.Equal((orphan, false), finished.Last());

        int cleared = effects.PlayEffect("Hit", Vector3.zero);
        // ForceClear stops whatever is playing and also destroys the holder the effects were
        // parented to.
        effects.ForceClear();
        Assert.False(effects.IsPlaying(cleared));
        Assert.True(holder == null);
    }

    /// <summary>
    /// Every hp set raises onValueChange with "hp", which is what makes the watcher re-check its
    /// rules.
    /// </summary>
    class Hero : INumericHolder
    {
        public event OnValueChangedDelegate onValueChange;
        int mHp;

        [NumericVariable("hp")]
        public int hp { get { return mHp; } set { mHp = value; onValueChange?.Invoke("hp"); } }
    }

    /// <summary>
    /// Records each value passed to OnCompleteChanged, so the test can read the order of flips.
    /// </summary>
    class Rule : IRule
    {
        public ReversePolish statement1 { get; set; }
        public eCompareOperation operation { get; set; }
        public ReversePolish statement2 { get; set; }
        public bool removeOnComplete { get; set; }
        public List<bool> changes = new List<bool>();

        public void OnCompleteChanged(bool completed) { changes.Add(completed); }
    }

    [Fact]
    public void NumericWatcher_CallsRulesWhenTheirComparisonFlips()
    {
        var watcher = new NumericWatcher();
        var hero = new Hero { hp = 40 };
        Assert.True(watcher.AddNumericHolder(hero));
        // rule holds while hp * 2 > 100, that is hp > 50; once holds at hp >= 50 and is removed
        // when it completes.
        var rule = new Rule { statement1 = new ReversePolish("hp * 2"), operation = eCompareOperation.GT, statement2 = new ReversePolish("100") };
        var once = new Rule { statement1 = new ReversePolish("hp"), operation = eCompareOperation.GTE, statement2 = new ReversePolish("50"), removeOnComplete = true };
        // AddRule reports the state when added: hp 40 gives 80 > 100, false.
        Assert.True(watcher.AddRule(rule, out bool completed));
        Assert.False(completed);
        watcher.AddRule(once);
        // Trace: 60 gives 120 > 100 and meets once, which is then removed; 45 gives 90, false; 70
        // gives 140, true. So rule sees true, false, true and once only true.
        hero.hp = 60;
        hero.hp = 45;
        hero.hp = 70;
        Assert.Equal(new[] { true, false, true }, rule.changes);
        Assert.Equal(new[] { true }, once.changes);
        // late is added while hp is 70 and already meets it, yet adding calls nothing and keeps
        // the rule. The drop to 10 reports false, 55 reports true and removes it, and the last
        // drop to 10 reaches nothing.
        var late = new Rule { statement1 = new ReversePolish("hp"), operation = eCompareOperation.GTE, statement2 = new ReversePolish("50"), removeOnComplete = true };
        watcher.AddRule(late);
        Assert.True(watcher.DeleteRule(rule));
        hero.hp = 10;
        Assert.Equal(3, rule.changes.Count);
        hero.hp = 55;
        hero.hp = 10;
        Assert.Equal(new[] { false, true }, late.changes);
        // After Clear, hp 90 would make rule true (180 > 100), but no call arrives, so Clear
        // removed the re-added rule.
        watcher.AddRule(rule);
        watcher.Clear();
        hero.hp = 90;
        Assert.Equal(3, rule.changes.Count);
    }

    static TrackData Track(params SegmentData[] segments) { return new TrackData { segments = segments }; }

    [Fact]
    public void TrackRunner_MovesAlongStraightArcAndBezierSegments_AndTrainOnTrackFollowsIt()
    {
        // The track starts at the origin point; the arc is timed to 1 s by SpecifiedDuration
        // instead of by speed, and it raises "turn".
        var straight = SegmentData.GetSegment(new Vector3(0f, 0f, 1f));
        var arc = SegmentData.GetArc(new Vector3(1f, 0f, 1f));
        arc.speedControl = eSpeedControl.SpecifiedDuration;
        arc.duration = 1f;
        arc.events = new[] { "turn" };
        var bezier = SegmentData.GetBezier(new Vector3(2f, 0f, 3f), new Vector3(3f, 0f, 3f), new Vector3(2f, 0f, 0f));
        var runner = new TrackRunner { tracks = new[] { Track(SegmentData.GetSegment(Vector3.zero), straight, arc, bezier) }, speed = 2f };
        var events = new List<string>();
        int finishes = 0;
        runner.onTrackEvent += (r, e) => events.Add(e);
        runner.onFinish += r => finishes++;
        // The 0.25 s argument holds the runner at the origin for the first 0.25 s; the next 0.25 s
        // at speed 2 moves it 0.5 along z.
        Assert.True(runner.Play(0, 0.25f, TrackRunner.eLoopType.Once));
        EngineHost.Run(0.25f, 0.05f);
        Near(Vector3.zero, runner.position);
        EngineHost.Run(0.25f, 0.05f);
        Near(new Vector3(0f, 0f, 0.5f), runner.position);
        // 0.25 s finishes the straight's last 0.5 and 0.5 s goes halfway through the 1 s arc: 45
        // degrees round a unit circle about (1,0,1), after "turn" fired.
        EngineHost.Run(0.75f, 0.05f);
        Assert.Equal(new[] { "turn" }, events);
        Near(new Vector3(1f - (float)Math.Cos(Math.PI / 4), 0f, 1f + (float)Math.Sin(Math.PI / 4)), runner.position);
        EngineHost.Run(0.5f, 0.05f);
        // Looser tolerance, as the frame that ends the arc may already have moved into the bezier.
        Near(new Vector3(1f, 0f, 2f), runner.position, 0.2f);
        EngineHost.Run(3f, 0.05f);
        Near(new Vector3(3f, 0f, 2f), runner.position);
        // The Once run stops at its end and raises onFinish a single time.
        Assert.False(runner.isPlaying);
        Assert.Equal(1, finishes);

        var tracks = new TracksData { tracks = new[] { Track(SegmentData.GetSegment(new Vector3(1f, 0f, 0f)), SegmentData.GetSegment(new Vector3(4f, 0f, 0f))) } };
        var go = new GameObject("Train");
        var train = go.AddComponent<TrainOnTrack>();
        // Build.Wire fills the private fields. Autoplay at speed 4 covers 2 units in 0.5 s, so
        // from (1,0,0) x reaches 3, and the offset lifts y to 10.
        Build.Wire(train, "m_Tracks", tracks, "m_AutoPlay", true, "m_Speed", 4f, "m_Offset", new Vector3(0f, 10f, 0f));
        EngineHost.Run(0.5f, 0.05f);
        Near(new Vector3(3f, 10f, 0f), go.transform.localPosition, 0.15f);
        // localEulerAngles reads 0 to 360, so the expected 270 on z is shifted by -360 to compare
        // as -90.
        Near(new Vector3(0f, 0f, -90f), go.transform.localEulerAngles + new Vector3(0f, 0f, -360f), 0.1f);
    }

    [Fact]
    public void Tweens_PlayEachPropertyThroughTheComponentAndTheTweeners()
    {
        var go = new GameObject("Tweened", typeof(RectTransform));
        var text = go.AddComponent<Text>();
        var group = go.AddComponent<CanvasGroup>();
        int calls = 0;
        var tweener = PositionTweener.Get();
        tweener.Target = go.transform;
        // 0 to 100 over 1 s: 50 halfway, 100 at the end, and the callback runs once even though
        // time goes on past the end.
        tweener.Play(Vector3.zero, new Vector3(100f, 0f, 0f), 1f, eLoopType.Once, 0f, () => calls++);
        EngineHost.Run(0.5f, 0.05f);
        Near(new Vector3(50f, 0f, 0f), go.transform.localPosition, 0.5f);
        EngineHost.Run(1f, 0.05f);
        Near(new Vector3(100f, 0f, 0f), go.transform.localPosition);
        Assert.Equal(1, calls);

        var tweens = Build.Tweens(go,
            Build.Tween(TweenComponent.eTweenType.Scale, Build.V(1f, 1f, 1f), Build.V(2f, 2f, 2f), 0.5f),
            Build.Tween(TweenComponent.eTweenType.Rotation, Build.V(0f), Build.V(0f, 0f, 90f), 0.5f),
            Build.Tween(TweenComponent.eTweenType.RotationEuler, Build.V(0f), Build.V(0f, 0f, 45f), 0.5f),
            Build.Tween(TweenComponent.eTweenType.GraphicAlpha, Build.V(1f), Build.V(0.2f), 0.5f),
            Build.Tween(TweenComponent.eTweenType.GraphicColor, Build.V(1f, 1f, 1f, 1f), Build.V(1f, 0f, 0f, 0.5f), 0.5f),
            Build.Tween(TweenComponent.eTweenType.CanvasGroupAlpha, Build.V(1f), Build.V(0f), 0.5f, eLoopType.PingPong));
        // Six entries take indexes 0 to 5, so 6 and -1 are refused with false.
        Assert.False(tweens.PlayTween(6));
        Assert.False(tweens.StopTween(-1, true));
        var done = new List<int>();
        // n is copied per pass so each callback records its own index; 0.7 s covers the 0.1
        // argument plus the 0.5 s tween.
        for (int i = 0; i < 2; i++) { int n = i; tweens.PlayTween(i, 0.1f, () => done.Add(n)); }
        EngineHost.Run(0.7f, 0.05f);
        Near(new Vector3(2f, 2f, 2f), go.transform.localScale);
        Near(new Vector3(0f, 0f, 90f), go.transform.localEulerAngles, 0.1f);
        // RotationEuler also writes localEulerAngles, replacing the 90 left by the Rotation tween
        // with 45; GraphicAlpha fades the Text to 0.2.
        tweens.PlayTween(2);
        tweens.PlayTween(3);
        EngineHost.Run(0.6f, 0.05f);
        Near(new Vector3(0f, 0f, 45f), go.transform.localEulerAngles, 0.1f);
        Assert.Equal(0.2f, text.color.a, 3);
        tweens.PlayTween(4);
        tweens.PlayTween(5);
        // The PingPong alpha reaches 0 at 0.5 s and comes halfway back by 0.75 s, giving 0.5.
        EngineHost.Run(0.75f, 0.05f);
        Assert.Equal(new Color(1f, 0f, 0f, 0.5f), text.color);
        Assert.Equal(0.5f, group.alpha, 2);
        // Stopping with true puts the alpha back to the start value 1, and it stays there as time
        // runs.
        Assert.True(tweens.StopTween(5, true));
        Assert.Equal(1f, group.alpha);
        EngineHost.Run(0.5f, 0.05f);
        Assert.Equal(1f, group.alpha);
        // Only the two tweens started with a callback add to done.
        Assert.Equal(new[] { 0, 1 }, done);
    }

    [Fact]
    public void RatioRestrictor_KeepsTheAreaBetweenItsRatios_AndFollowsTheCanvas()
    {
        var canvas = new GameObject("Canvas", typeof(RectTransform));
        // The canvas starts inactive so the restrictor's field is set before activation runs it.
        canvas.SetActive(false);
        canvas.AddComponent<Canvas>();
        canvas.AddComponent<CanvasScaler>().referenceResolution = new Vector2(1080f, 1920f);
        var area = new GameObject("Area", typeof(RectTransform));
        area.transform.SetParent(canvas.transform, false);
        var restrictor = area.AddComponent<RatioRestrictor>();
        // m_MinRatio's enum is a private nested type, so its value 2 is built through reflection.
        Build.Wire(restrictor, "m_MinRatio", Enum.ToObject(typeof(RatioRestrictor).GetNestedType("eScreenRatios", System.Reflection.BindingFlags.NonPublic), 2));
        canvas.SetActive(true);
        EngineHost.Frame();
        var rect = (RectTransform)area.transform;
        Assert.False(restrictor.Changed);
        Assert.Equal(Vector2.zero, rect.offsetMin);
        // On the taller 1000 by 2500 screen the area is inset 390 at the bottom and equally at the
        // top; Changed is true only on the frame that moved it.
        Screen.SetResolution(1000, 2500, true);
        EngineHost.Frame();
        Assert.True(restrictor.Changed);
        Assert.Equal(390f, rect.offsetMin.y, 0);
        Assert.Equal(-rect.offsetMin, rect.offsetMax);
        EngineHost.Frame();
        Assert.False(restrictor.Changed);
    }

    [Fact]
    public void ShakeCamera_ShakesThenRests_DrawLineTest_FollowsTheCurve_UICurveData_HoldsPoints()
    {
        var camera = new GameObject("Camera").AddComponent<SC_shakeCamera>();
        EngineHost.Frame(0.02f);
        camera.shakeVCamera(true);
        EngineHost.Frame(0.02f);
        var shaken = camera.transform.localPosition;
        Assert.Equal(0f, shaken.x);
        // During the shake only y moves, within plus or minus 15, with z held at -200; by 0.3 s it
        // is back at rest and no longer shaking.
        Assert.InRange(shaken.y, -15f, 15f);
        Assert.Equal(-200f, shaken.z);
        EngineHost.Run(0.3f, 0.02f);
        Assert.Equal(new Vector3(0f, 0f, -200f), camera.transform.localPosition);
        Assert.False(camera.isshakeCamera);

        var line = new GameObject("Line").AddComponent<DrawLineTest>();
        var points = new[] { new Vector3(0f, 0f), new Vector3(0f, 4f), new Vector3(4f, 4f), new Vector3(4f, 0f) };
        line._point1 = new GameObject("P1");
        line._point2 = new GameObject("P2");
        line._point3 = new GameObject("P3");
        line._point4 = new GameObject("P4");
        var ends = new[] { line._point1, line._point2, line._point3, line._point4 };
        for (int i = 0; i < 4; i++) { ends[i].transform.localPosition = points[i]; }
        // At ttt 0.5 the cubic Bezier weights are 1/8, 3/8, 3/8, 1/8: x = (0+0+12+4)/8 = 2 and y =
        // (0+12+12+0)/8 = 3.
        line.ttt = 0.5f;
        EngineHost.Frame();
        Near(new Vector3(2f, 3f, 0f), line.transform.localPosition);

        var curve = new UICurveData();
        // The float and Vector2 forms of AddPos both append, keeping their order.
        curve.AddPos(1f, 2f);
        curve.AddPos(new Vector2(3f, 4f));
        Assert.Equal(new[] { new Vector2(1f, 2f), new Vector2(3f, 4f) }, curve.pos);
    }

    [Fact]
    public void AndroidManager_SendsItsCallsToTheActivity_AndHandsTheAnswersOn()
    {
        var android = AndroidManager.GetInstance();
        // Creating the instance is what logs sdkInit; each later call logs its own "[Android]"
        // line.
        Assert.Contains("[Android] sdkInit(AndroidManager)", Log.ToString());
        android.ShowBannerAd();
        android.ShowFetchSplashAD();
        android.ShowInsertAD();
        android.ShowMoreGamesAds();
        android.ShowRateUs();
        // 1.23456 appears in the log rounded to three places, 1.235.
        android.CheckRunTime("load", 1.23456f);
        android.NoAds(true);
        var results = new List<string>();
        android.ShowVideoAD(ok => results.Add("video " + ok));
        android.VideoAdsIsReady(ok => results.Add("ready " + ok));
        android.VideoAdsIsNeedToDownload(ok => results.Add("download " + ok));
        android.Payment("coins", item => results.Add("paid '" + item + "'"));
        android.Push("come back");
        // Two pushes of the same text log GetPushText once and leave "Push" at 1.
        android.Push("come back");
        Assert.False(AndroidManager.CheckNotify());
        EngineHost.Frame();
        android.ShowVideoAds("1", ok => results.Add("watched " + ok));
        EngineHost.Frame();
        // Answers to the callbacks come on later frames. Payment's answer carries an empty item,
        // and the one-frame-later ShowVideoAds answer is in place after two more frames.
        EngineHost.Frame();
        Assert.Equal(new[] { "video True", "ready True", "download True", "paid ''", "watched True" }, results);
        string log = Log.ToString();
        foreach (var call in new[] { "ShowBanner(YOUR_BANNER_AD_ID)", "ShowFetchSplashAD(", "ShowInsert(", "ShowAds(, 5, )", "ShowAds(, 20, )",
            "CheckRunTime(---->>>> load -->> 1.235)", "ShowAds(, 18, true)", "Payment(coins)", "ShowAds(VideoAdsIsReadyCallback, 8, 1)", "ShowAds(WatchVideoCallback, 7, 1)", "CheckNotifyReceive()" })
        {
            Assert.Contains("[Android] " + call, log);
        }
        Assert.Equal(1, log.Split("GetPushText(come back)").Length - 1);
        Assert.Equal(1, PlayerPrefs.GetInt("Push"));
    }

    [Fact]
    public void Loading_InstantiatesFromPrefabs_AndReleasesWhatItLoaded()
    {
        var manager = new GameObject("ResourceLoadManager").AddComponent<ResourceLoadManager>();
        var made = new List<GameObject>();
        // Loading is asynchronous: nothing arrives until the next frame, and the results then come
        // in request order.
        manager.GetAjaxItem(made.Add);
        manager.GetEnemy("Prefab/Enemy/Enemy2", made.Add);
        manager.GetBoomItem(made.Add);
        manager.GetDmgItem(made.Add);
        manager.GetAjaxLittle(made.Add);
        Assert.Empty(made);
        EngineHost.Frame();
        Assert.Equal(new[] { "AjaxItem(Clone)", "Enemy2(Clone)", "boomItem(Clone)", "dmgItem(Clone)", "AjaxLittleItem(Clone)" }, made.Select(go => go.name));
        Assert.NotNull(made[1].GetComponent<EnemyBase>());
        // The Enemy2 result is a clone carrying EnemyBase, not the loaded prefab itself.
        Assert.NotSame(Resources.Load<GameObject>("Prefab/Enemy/Enemy2"), made[1]);
        made.ForEach(manager.DestroyItem);
        EngineHost.Frame();
        Assert.All(made, go => Assert.True(go == null));

        var holder = new ResourcesHolder();
        var clips = new List<AudioClip>();
        holder.GetResources<AudioClip>("Sound/Sfx", "box", clips.Add);
        // Both requests for the same clip get the same object. Only the second release lets
        // Resources.Load return a new one, so each request holds the clip once.
        holder.GetResources<AudioClip>("Sound/Sfx", "box", clips.Add);
        GameObject missing = null;
        // A path with no asset answers with null instead of not answering.
        AsyncLoader.Load<GameObject>("Prefab/None", go => missing = go);
        EngineHost.Frame();
        Assert.Same(clips[0], clips[1]);
        Assert.Equal("box", clips[0].name);
        Assert.Null(missing);
        holder.ReleaseInstance(clips[0]);
        Assert.Same(clips[0], Resources.Load<AudioClip>("Sound/Sfx/box"));
        holder.ReleaseInstance(clips[0]);
        Assert.NotSame(clips[0], Resources.Load<AudioClip>("Sound/Sfx/box"));
    }

    [Fact]
    public void GameDatas_DrawsEveryQuestion_AndGivesTextsById()
    {
        Start("LoadGame");
        Type("wait 0.5");
        Assert.Equal(new List<string> { "你已经有队伍了" }, GameDatas.instance.GetLanguage(LanguageCode.ERROR_CODE_HAVETEAM).desc);
        // An id with no entry gives null.
        Assert.Null(GameDatas.instance.GetLanguage(1));
        var drawn = new HashSet<int>();
        // GameTest seeds Random with 7, so the 300 draws are the same each run and cover every
        // question id from 1 to 6.
        for (int i = 0; i < 300; i++) { drawn.Add(GameDatas.instance.GetQuestionRandom().id); }
        Assert.Equal(Enumerable.Range(1, 6), drawn.OrderBy(id => id));
    }
}
