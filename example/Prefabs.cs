/*
 * The prefabs the game loads from Resources, registered under their paths.
 */
using UnityEngine;
using Zalvinix.Common.Tween;
using static Build;

public static class Prefabs
{
    public static readonly string[] UiPrefabs = { "MianWindow", "UIStartPopup", "SettingPopup", "TipPopup" };

    public static void Register()
    {
        EngineHost.RegisterPrefab("Prefab/Item/AjaxItem", AjaxItem);
        EngineHost.RegisterPrefab("Prefab/Item/AjaxLittleItem", () =>
        {
            var go = Image("AjaxLittleItem", null, "Texture/Frame/little").gameObject;
            go.AddComponent<CircleCollider2D>().radius = 20f;
            go.AddComponent<AJaxLittleItem>();
            return go;
        });
        EngineHost.RegisterPrefab("Prefab/Item/boomItem", () =>
        {
            var go = Image("boomItem", null).gameObject;
            var frames = new[] { Resources.Load<Sprite>("Texture/Boom/boom_1"), Resources.Load<Sprite>("Texture/Boom/boom_2"), Resources.Load<Sprite>("Texture/Boom/boom_3") };
            Add<BoomItem>(go, "_frame", Add<FrameController>(go, "_Sprites", frames, "_AutoPlay", false));
            return go;
        });
        EngineHost.RegisterPrefab("Prefab/Item/dmgItem", () =>
        {
            var go = Ui("dmgItem", null);
            var tweens = Tweens(go,
                Tween(TweenComponent.eTweenType.Position, V(0f), V(-60f, 120f), 0.8f),
                Tween(TweenComponent.eTweenType.Position, V(0f), V(60f, 120f), 0.8f),
                Tween(TweenComponent.eTweenType.Position, V(0f), V(-30f, 150f), 0.8f),
                Tween(TweenComponent.eTweenType.Position, V(0f), V(30f, 150f), 0.8f));
            Add<DmgItem>(go, "_txtValue", Text("TxtDmgValue", go.transform, ""), "_tweenPos", tweens);
            return go;
        });
        for (int i = 1; i <= 7; i++)
        {
            int index = i;
            EngineHost.RegisterPrefab("Prefab/Enemy/Enemy" + i, () => Enemy(index));
        }
        EngineHost.RegisterPrefab("MobileManager/AndroidManager", () =>
        {
            var go = new GameObject("AndroidManager");
            go.AddComponent<AndroidManager>();
            return go;
        });
        foreach (var name in UiPrefabs)
        {
            EngineHost.RegisterPrefab("Prefab/UI/" + name, () => Text(name, Ui(name, null).transform, name).transform.parent.gameObject);
        }
    }

    static GameObject AjaxItem()
    {
        var go = Image("AjaxItem", null, "Texture/Frame/slot").gameObject;
        var imgAjax = Image("ImgAjax", go.transform);
        var imgCopy = Image("ImgCopy", go.transform, null, 0f, 0f, false);
        var fx = Image("FxCombine", go.transform, "Texture/Frame/combine", 0f, 0f, false);
        Add<AjaxItem>(go, "_imgAjax", imgAjax, "_imgCopy", imgCopy, "_txtLv", Text("TxtLv", go.transform, "", 0f, -60f),
            "_tween1", Tweens(imgAjax.gameObject, Tween(TweenComponent.eTweenType.Scale, V(1f, 1f, 1f), V(1.2f, 1.2f, 1f), 0.15f, eLoopType.Back)),
            "_tween2", Tweens(fx.gameObject, Tween(TweenComponent.eTweenType.Scale, V(0.5f, 0.5f, 1f), V(1.5f, 1.5f, 1f), 0.3f)));
        go.AddComponent<TouchDelegator>();
        return go;
    }

    /// <summary>Each enemy enters with tween 0 and, for some, more tweens after it.</summary>
    static GameObject Enemy(int index)
    {
        var go = Ui("Enemy" + index, null);
        go.tag = "Enemy";
        go.AddComponent<CircleCollider2D>().radius = 60f;
        var entries = new System.Collections.Generic.List<TweenComponent.TweenData>
        {
            Tween(TweenComponent.eTweenType.Position, V(300f), V(0f), 0.6f),
        };
        if (index % 2 == 0) { entries.Add(Tween(TweenComponent.eTweenType.Scale, V(0.5f, 0.5f, 1f), V(1f, 1f, 1f), 0.8f)); }
        if (index % 3 == 0) { entries.Add(Tween(TweenComponent.eTweenType.RotationEuler, V(0f, 0f, -20f), V(0f), 0.4f)); }
        var tweens = Tweens(go, entries.ToArray());
        var body = Image("Body", go.transform);
        var actions = Add<FrameActionController>(body.gameObject, "_frameActions", new[] { Scenes.Action("skill", "Texture/Enemy/enemy" + index, 2) });
        Add<EnemyCommon>(go, "_barBlood", Bar("BarBlood", go.transform, 0f, 120f), "_barInfect", Bar("BarInfect", go.transform, 0f, 100f),
            "_tweenMove", tweens, "_actController", actions);
        return go;
    }
}
