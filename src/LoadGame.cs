/*
 * Boots the game. It initialises saved data and the sound manager, whose clip loading and
 * releasing go through this object's ResourcesHolder. It then waits briefly, keeps itself across
 * scene loads, and loads the Menu scene once GameDatas reports that init is done. It also forwards
 * the Escape key to AndroidManager every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zalvinix.Common.Sound;
using Zalvinix.Common.Resource;

public class LoadGame : MonoBehaviour {
    private ResourcesHolder mAudioResHolder = new ResourcesHolder();

    void Update() {
        CheckQuit();
    }

    void OnEnterGame() {
    }

    IEnumerator Start() {
        DataManager.instance.InitAllData();
        Zalvinix.SweetBall.SoundManager.instance.Init(LoadAudioClip, ReleaseAudioClip);

        yield return new WaitForSeconds(0.1f);
        // Keeping this object alive keeps the holder behind the sound callbacks available after
        // the scene changes.
        DontDestroyOnLoad(this);
        GameDatas.instance.Init(OnInited);
    }

    void OnInited() {
        Debug.Log(" ----------------------- init all ");
        SceneManager.LoadScene("Menu");
    }

    void UnloadEffect(GameObject effect) {
        if (effect != null) {
            Destroy(effect);
        }
    }

    void LoadAudioClip(string folder, string sfx, SoundManagerBase.AudioLoadedDelegate callback) {
        mAudioResHolder.GetResources<AudioClip>(folder, sfx, (clip) => {
            callback(clip);
        });
    }

    void ReleaseAudioClip(AudioClip clip) {
        mAudioResHolder.ReleaseInstance<AudioClip>(clip);
    }

    void OnApplicationPause(bool pause) {
    }

    void OnApplicationQuit() {
    }

    void CheckQuit() {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            AndroidManager.GetInstance().SetQuit();
        }
    }
}
