/*
 * Runs the startup splash: it applies the saved vsync and resolution settings, creates the input
 * manager and event system that persist across scenes, then loads the next scene in the background
 * while the two logos crossfade. The first launch goes to the opening scene and records a flag so
 * later launches go to the basement. The loaded scene is held back until the logo sequence ends,
 * 1.5 + 0.5 + 2 = 4 seconds after it starts.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SplashScene : MonoBehaviour
{
    public Image xdLogo;
    public Image scLogo;
    public Text advise;
    
    private void Awake()
    {
        // The second logo starts fully transparent so the later fade to alpha 1 brings it in.
        Color color = scLogo.color;
        color.a = 0f;
        scLogo.color = color;
        advise.gameObject.SetActive(false);
    }

    private void Start()
    {
        QualitySettings.vSyncCount = NorbeVexPlayerPrefs.GetBool(GlobalConstant.IS_V_SYNC, GlobalConstant.Setting_IsVSync_Default) ? 1 : 0;
        int width = NorbeVexPlayerPrefs.GetInt(GlobalConstant.SCREEN_WIDTH, Screen.width);
        int height = NorbeVexPlayerPrefs.GetInt(GlobalConstant.SCREEN_HEIGHT, Screen.height);
        bool isFull = NorbeVexPlayerPrefs.GetBool(GlobalConstant.SCREEN_FULL, GlobalConstant.Setting_IsFullScreen_Default);
        Screen.SetResolution(width, height, isFull);

        DontDestroyOnLoad(Instantiate(Resources.Load<GameObject>("InputManager")));
        DontDestroyOnLoad(Instantiate(Resources.Load<GameObject>("UI/EventSystem")));

        StartCoroutine(LoadBasement());  
    }
    
    private IEnumerator LoadBasement()
    {
        BasementScene.WillShowIntro = true;
        string sceneName = "";
        if (!NorbeVexPlayerPrefs.GetBool("IS_NOT_FIRST_GAME", false))
        {
            sceneName = "OpeningScene";
            // The flag is set and saved before the load starts, so the opening scene is chosen
            // only on the launch that finds the flag unset.
            NorbeVexPlayerPrefs.SetBool("IS_NOT_FIRST_GAME", true);
            NorbeVexPlayerPrefs.Save(false);
        }
        else
        {
            sceneName = "Basement";
        }
        
        AsyncOperation operation = SceneManager.LoadSceneAsync(sceneName);
        // Holding activation back lets loading run during the logo sequence; the switch happens
        // only when this is set to true at the end.
        operation.allowSceneActivation = false;

        yield return new WaitForSeconds(1.5f);
        const float fadeDuration = 0.5f;
        xdLogo.DOFade(0, fadeDuration);
        yield return new WaitForSeconds(fadeDuration); 
        
        scLogo.DOFade(1, fadeDuration);
        yield return new WaitForSeconds(2); 
            
        var xdSdk  = XDSDKManager.Instance;
        var logic = NorbeVex.GameManager.GetManager<NorbeVex.LogicManager>();
        
        operation.allowSceneActivation = true;
    }
}
