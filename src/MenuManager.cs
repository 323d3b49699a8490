/*
 * Drives the title screen. It plays the rest music, and the start button hides itself, plays the
 * main tween, then the typewriter text. The Battle scene loads only after both callbacks complete.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Zalvinix.SweetBall;
using Zalvinix.Utils;

public class MenuManager : MonoBehaviour {
    [SerializeField] Button _btnStart;
    [SerializeField] TypewriterEffect _scriptWriter;
    [SerializeField] Zalvinix.Common.Tween.TweenComponent _tweenMian;


    // Use this for initialization
    void Start () {
        _btnStart.onClick.AddListener(OnClickStart);
        SoundManager.instance.PlayMusic("rest");
	}
	
	// Update is called once per frame
	void Update () {
	
	}


    void OnClickStart() {
        _btnStart.gameObject.SetActive(false);
        _tweenMian.PlayTween(0, ()=> {
            _scriptWriter.StartEffect(()=> {
                SceneManager.LoadScene("Battle");
            });
        });
    }

}
