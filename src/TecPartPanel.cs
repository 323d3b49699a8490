/*
 * Shows three upgradeable skills with their levels and costs, and buys one level per click. Each
 * click re-reads the tech data and charges the current cost through UseMoney. Only if that charge
 * succeeds does it raise the matching level by 1, and then it refreshes all three rows.
 */
using UnityEngine;
using UnityEngine.UI;

public class TecPartPanel : MonoBehaviour {
    [SerializeField] private Text _txtSkill1Lv;
    [SerializeField] private Text _txtSkill1Cost;
    [SerializeField] private Button _btnSkill1Up;
    [SerializeField] private Text _txtSkill2Lv;
    [SerializeField] private Text _txtSkill2Cost;
    [SerializeField] private Button _btnSkill2Up;
    [SerializeField] private Text _txtSkill3Lv;
    [SerializeField] private Text _txtSkill3Cost;
    [SerializeField] private Button _btnSkill3Up;

	// Use this for initialization
	void Start () {
        _btnSkill1Up.onClick.AddListener(OnClickUpSkill1);
        _btnSkill2Up.onClick.AddListener(OnClickUpSkill2);
        _btnSkill3Up.onClick.AddListener(OnClickUpSkill3);
	}

    /// <summary>
    /// Refreshing on enable shows the current levels and costs each time the panel reopens, not
    /// only on first load.
    /// </summary>
    void OnEnable() {
        FlushUpInfo();
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    public void FlushUpInfo() {
        DataManager.GameTecData data = DataManager.instance.GetGameTecData();
        _txtSkill1Lv.text = "Lv." + data.frameLevel.ToString();
        _txtSkill2Lv.text = "Lv." + data.autoLevel.ToString();
        _txtSkill3Lv.text = "Lv." + data.costLevel.ToString();

        // Cost values pass through StringFormat for display, while levels are shown as raw numbers
        // with a Lv. prefix.
        _txtSkill1Cost.text = StringFormat.instance.GetStringFormatLong(data.frameCost);
        _txtSkill2Cost.text = StringFormat.instance.GetStringFormatLong(data.autoCost);
        _txtSkill3Cost.text = StringFormat.instance.GetStringFormatLong(data.costCost);
    }

    void OnClickUpSkill1() {
        DataManager.GameTecData data = DataManager.instance.GetGameTecData();
        // The cost is read before the level rises, so the price paid is the one shown. A failed
        // charge leaves both the level and the display unchanged.
        if (!DataManager.instance.UseMoney(data.frameCost)) {
            return;
        }
        DataManager.instance.SetUpFrameLevel(1);
        FlushUpInfo();
    }

    void OnClickUpSkill2() {
        DataManager.GameTecData data = DataManager.instance.GetGameTecData();
        if (!DataManager.instance.UseMoney(data.autoCost)) {
            return;
        }
        DataManager.instance.SetUpAutoLevel(1);
        FlushUpInfo();
    }

    void OnClickUpSkill3() {
        DataManager.GameTecData data = DataManager.instance.GetGameTecData();
        if (!DataManager.instance.UseMoney(data.costCost)) {
            return;
        }
        DataManager.instance.SetUpCostLevel(1);
        FlushUpInfo();
    }
}
