/*
 * The scenes' objects, built as the Unity scenes hold them (LoadGame, Menu, Battle, GameMain), and
 * the prefabs that the game loads from Resources. Art is missing: sprites and sounds are the
 * stand-in's blank placeholders.
 */
using UnityEngine;
using UnityEngine.UI;
using Zalvinix.Common.Tween;
using static Build;

public static class Scenes
{
    public static void Register()
    {
        EngineHost.RegisterScene("LoadGame", () => new GameObject("LoadGame").AddComponent<LoadGame>());
        EngineHost.RegisterScene("Menu", Menu);
        EngineHost.RegisterScene("Battle", Battle);
        EngineHost.RegisterScene("GameMain", GameMain);
        Prefabs.Register();
    }

    static void Menu()
    {
        var canvas = Canvas("Canvas").transform;
        var main = Image("Main", canvas, "Texture/Menu/bg");
        var mainTween = Tweens(main.gameObject, Tween(TweenComponent.eTweenType.GraphicAlpha, V(1f), V(0f), 0.5f));
        var btnStart = Button("BtnStart", main.transform, "开始游戏", 0f, -400f);
        var intro = Text("TxtIntro", canvas, "画框勇者背着一袋画框，踏上了讨伐魔物的旅程……", 0f, 200f);
        Tweens(intro.gameObject, Tween(TweenComponent.eTweenType.GraphicAlpha, V(1f), V(0f), 0.5f));
        intro.gameObject.AddComponent<TypewriterEffect>().isOpen = true;
        Add<MenuManager>(new GameObject("MenuManager"), "_btnStart", btnStart, "_scriptWriter", intro.GetComponent<TypewriterEffect>(), "_tweenMian", mainTween);
    }

    static void Battle()
    {
        var canvas = Canvas("Canvas").transform;

        // The fight: the background scrolls, the hero shoots from the left at the enemy on the right.
        var sceneRoot = Image("SceneRoot", canvas, "Texture/Battle/bg", 0f, 300f);
        var enemyRoot = Ui("EnemyRoot", canvas, 250f, 300f);
        var boomRoot = Ui("BoomRoot", canvas, 250f, 300f);
        var hero = Ui("Hero", canvas, -250f, 300f);
        var heroBody = Image("HeroBody", hero.transform);
        var heroActions = Add<FrameActionController>(heroBody.gameObject, "_frameActions", new[]
        {
            Action("stand", "Texture/Hero/stand", 2), Action("move", "Texture/Hero/move", 4),
            Action("attack", "Texture/Hero/attack", 3), Action("attack2", "Texture/Hero/attack2", 3),
        });
        var shootRoot = Ui("ShootRoot", hero.transform);
        Add<Player>(hero, "_actCtl", heroActions, "_shootRoot", shootRoot.transform);

        var txtMoney = Text("TxtMoney", canvas, "", -250f, 600f);
        var txtDung = Text("TxtDung", canvas, "", 0f, 600f);
        var txtAjax = Text("TxtAjax", canvas, "", 250f, 600f);

        var battleMenu = Ui("BattleMenu", canvas, 0f, 300f);
        var menu = Add<BattleMenu>(battleMenu,
            "_objStart", Text("ObjStart", battleMenu.transform, "战斗开始", 0f, 0f, false).gameObject,
            "_objSuccess", Text("ObjSuccess", battleMenu.transform, "挑战成功", 0f, 0f, false).gameObject,
            "_objLose", Text("ObjLose", battleMenu.transform, "挑战失败", 0f, 0f, false).gameObject);

        var tuPanel = Ui("TuPanel", canvas, 0f, 0f, false);
        var tu = Add<TuPanel>(tuPanel,
            "_objPart1", Text("TuPart1", tuPanel.transform, "拖动两个相同等级的画框，合成更高等级的画框").gameObject,
            "_objPart2", Text("TuPart2", tuPanel.transform, "点击购买获得新画框，最高等级越高，伤害越高", 0f, 0f, false).gameObject,
            "_btnOk", Button("BtnTuOk", tuPanel.transform, "知道了", 0f, -200f, false));

        Add<GameController>(new GameObject("GameController"), "_boomRoot", boomRoot.transform, "_enemyRoot", enemyRoot.transform,
            "_sceneRoot", sceneRoot.transform, "_scriptMenu", menu, "_txtMoney", txtMoney, "_txtDung", txtDung, "_txtAjax", txtAjax, "_scrTu", tu);
        new GameObject("ResourceLoadManager").AddComponent<ResourceLoadManager>();

        // The bottom panels.
        var bagPanel = Ui("BagPanel", canvas, 0f, -300f);
        var bag = Add<BagManager>(bagPanel, "_tranRoot", Ui("Grid", bagPanel.transform).transform,
            "_btnCreate", Button("BtnCreate", bagPanel.transform, "购买", -250f, -420f),
            "_btnAuto", Button("BtnAuto", bagPanel.transform, "全自动", 0f, -420f),
            "_btnSalary", Button("BtnSalary", bagPanel.transform, "工资", 250f, -420f),
            "_txtAutoTime", Text("TxtAutoTime", bagPanel.transform, "", 0f, -470f),
            "_txtBuyCost", Text("TxtBuyCost", bagPanel.transform, "", -250f, -470f),
            "_txtSalary", Text("TxtSalary", bagPanel.transform, "", 250f, -470f));

        var tecPanel = Ui("TecPanel", canvas, 0f, -300f, false);
        var tec = Add<TecPartPanel>(tecPanel);
        for (int i = 1; i <= 3; i++)
        {
            Wire(tec, "_txtSkill" + i + "Lv", Text("TxtSkill" + i + "Lv", tecPanel.transform, "", -250f, 300f - i * 150f),
                "_txtSkill" + i + "Cost", Text("TxtSkill" + i + "Cost", tecPanel.transform, "", 0f, 300f - i * 150f),
                "_btnSkill" + i + "Up", Button("BtnSkill" + i + "Up", tecPanel.transform, "升级", 250f, 300f - i * 150f));
        }

        var knoPanel = Ui("KnoPanel", canvas, 0f, -300f, false);
        var kno = Add<KnoPartPanel>(knoPanel, "_txtLv", Text("TxtKnoLv", knoPanel.transform, "", 0f, 300f),
            "_proBar", Bar("BarExp", knoPanel.transform, 0f, 240f),
            "_txtExpValue", Text("TxtExpValue", knoPanel.transform, "", 0f, 200f),
            "_txtDmg", Text("TxtDmg", knoPanel.transform, "", -200f, 120f),
            "_txtSalary", Text("TxtKnoSalary", knoPanel.transform, "", 200f, 120f),
            "_btnLearn", Button("BtnLearn", knoPanel.transform, "学习", 0f, 0f),
            "_txtTip", Text("TxtTip", knoPanel.transform, "", 0f, -80f),
            "_txtRest", Text("TxtRest", knoPanel.transform, "", 0f, -80f));

        var evePanel = Ui("EventPanel", canvas, 0f, -300f, false);
        var eventBox = Image("EventBox", evePanel.transform);
        eventBox.transform.localScale = new Vector3(0f, 0f, 1f);
        var quizBox = Ui("QuizBox", evePanel.transform);
        quizBox.transform.localScale = new Vector3(0f, 0f, 1f);
        var eve = Add<EvePartPanel>(evePanel,
            "_objTip", Text("ObjTip", evePanel.transform, "正在寻找……", 0f, 300f, false).gameObject,
            "_btnFind", Button("BtnFind", evePanel.transform, "寻找", 0f, -400f),
            "_btnOk", Button("BtnEventOk", eventBox.transform, "确定", 0f, -200f),
            "_imgBg", eventBox,
            "_tweenEvent", PopupTweens(eventBox.gameObject),
            "_tweenAnswer", PopupTweens(quizBox),
            "_textEvent1", Text("TxtEvent1", eventBox.transform, "", 0f, 100f),
            "_textEvent2", Text("TxtEvent2", eventBox.transform, "", 0f, 0f),
            "_txtAnswerDesc", Text("TxtAnswerDesc", quizBox.transform, "", 0f, 200f),
            "_listSprites", new System.Collections.Generic.List<Sprite>
            {
                Resources.Load<Sprite>("Texture/Event/book"), Resources.Load<Sprite>("Texture/Event/charity"), Resources.Load<Sprite>("Texture/Event/blank_book"),
            });
        for (int i = 1; i <= 4; i++)
        {
            var answer = Button("BtnAnswer" + i, quizBox.transform, "", 0f, 100f - i * 80f, true, "TxtAnswer" + i);
            Wire(eve, "_btnAnswer" + i, answer, "_txtAnswer" + i, answer.transform.GetChild(0).GetComponent<Text>());
        }

        var bottom = Add<BottomManager>(Ui("Bottom", canvas, 0f, -900f), "_scrBag", bag, "_scrTec", tec, "_scrKno", kno, "_scrEve", eve,
            "_objBagSelected", Image("BagSelected", canvas, null, -300f, -860f).gameObject,
            "_objTecSelected", Image("TecSelected", canvas, null, -100f, -860f, false).gameObject,
            "_objKnoSelected", Image("KnoSelected", canvas, null, 100f, -860f, false).gameObject,
            "_objEveSelected", Image("EveSelected", canvas, null, 300f, -860f, false).gameObject);
        Button("BtnTabBag", bottom.transform, "背包", -300f).onClick.AddListener(bottom.OnClickBag);
        Button("BtnTabTec", bottom.transform, "科技", -100f).onClick.AddListener(bottom.OnClickTeck);
        Button("BtnTabKno", bottom.transform, "知识", 100f).onClick.AddListener(bottom.OnClickSkill);
        Button("BtnTabEvent", bottom.transform, "事件", 300f).onClick.AddListener(bottom.OnClickEvent);

        // The confirm popups, closed.
        var autoPopup = Ui("AutoPopup", canvas, 0f, 0f, false);
        autoPopup.transform.localScale = new Vector3(0f, 0f, 1f);
        var salaryPopup = Ui("SalaryPopup", canvas, 0f, 0f, false);
        salaryPopup.transform.localScale = new Vector3(0f, 0f, 1f);
        var multAward = Button("BtnMultAward", salaryPopup.transform, "", 150f, -200f, true, "TxtSalaryMult");
        Add<ConfirmMannager>(new GameObject("ConfirmMannager"),
            "_tweenAuto", PopupTweens(autoPopup),
            "_btnAutoConfirm", Button("BtnAutoConfirm", autoPopup.transform, "看视频开启", -150f, -200f),
            "_btnAutoCancel", Button("BtnAutoCancel", autoPopup.transform, "取消", 150f, -200f),
            "_txtDesc", Text("TxtAutoDesc", autoPopup.transform, "", 0f, 100f),
            "_tweenSalary", PopupTweens(salaryPopup),
            "_btnAward", Button("BtnAward", salaryPopup.transform, "领取", -150f, -200f),
            "_btnMultAward", multAward,
            "_btnSalaryCancel", Button("BtnSalaryCancel", salaryPopup.transform, "取消", 0f, -300f),
            "_txtSalaryValue", Text("TxtSalaryValue", salaryPopup.transform, "", 0f, 100f),
            "_txtSalarymult", multAward.transform.GetChild(0).GetComponent<Text>());

        Ui("ToastRoot", canvas, 0f, 100f).AddComponent<ToastManager>();
    }

    static void GameMain()
    {
        var canvas = Canvas("Canvas");
        var mask = Image("Mask", canvas.transform, null, 0f, 0f, false);
        mask.color = new Color(0f, 0f, 0f, 0f);
        var maskTween = Tweens(mask.gameObject,
            Tween(TweenComponent.eTweenType.GraphicAlpha, V(0f), V(0.6f), 0.2f),
            Tween(TweenComponent.eTweenType.GraphicAlpha, V(0.6f), V(0f), 0.2f));
        var windowRoot = Ui("WindowRoot", canvas.transform);
        var popupRoot = Ui("PopupRoot", canvas.transform);
        var toastRoot = Ui("ToastRoot", canvas.transform);
        Add<GameMain>(new GameObject("GameMain"), "m_MaskTween", maskTween, "m_WindowRoot", windowRoot.transform,
            "m_PopupRoot", popupRoot.transform, "m_ToastRoot", toastRoot.transform, "m_CanvasScaler", canvas.GetComponent<CanvasScaler>());
    }

    public static FrameAction Action(string name, string sprites, int count)
    {
        var action = new FrameAction { _actionName = name, _sprites = new System.Collections.Generic.List<Sprite>() };
        for (int i = 1; i <= count; i++) { action._sprites.Add(Resources.Load<Sprite>(sprites + "_" + i)); }
        return action;
    }
}
