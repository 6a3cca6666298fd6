/*
 * Runs a scene change as fade-out, load, then fade-in on a CanvasGroup. LoadScene queues
 * FadeOutAndLoad with the CutsceneManager. That coroutine pauses the game, raises alpha to 1, runs
 * the callback, asks the network manager to change scene and resumes the game. When the next scene
 * finishes loading while IsFading is still true, ChangeScene starts FadeIn. FadeIn runs on the
 * server: it makes players unhurtable, waits for clients, lowers alpha to 0, clears IsFading and
 * restores hurtability.
 */
using System.Collections;
using System.Collections.Generic;
using NorbeVex;
using NorbeVex.CreatureAction;
using UnityEngine;
using Mirror;
using UnityEngine.SceneManagement;

public class SceneTransition : MonoBehaviour
{
    public CanvasGroup canvasGroup;
    private float alpha;
    /// <summary>
    /// Each set is pushed straight to the CanvasGroup.
    /// </summary>
    public float Alpha
    {
        get
        {
            return alpha;
        }
        set
        {
            alpha = value;
            canvasGroup.alpha = alpha;
        }
    }
    public bool IsFading { get; set; }

    private void Awake()
    {
        SceneManager.sceneLoaded += ChangeScene;
    }

    private void OnDestroy()
    {
        SceneManager.sceneLoaded -= ChangeScene;
    }

    private Coroutine fadeInCoroutine;

    private void ChangeScene(Scene arg0, LoadSceneMode arg1)
    {
        if (IsFading)
        {
            fadeInCoroutine = StartCoroutine(FadeIn());
        }
    }

    public void LoadScene(string sceneName, System.Action callback)
    {
        // A load that arrives during a running fade-in stops it, so that fade's closing steps are
        // skipped.
        if (fadeInCoroutine != null)
        {
            StopCoroutine(fadeInCoroutine);
            Debug.Log("多次加载场景");
        }

        // 悬挂切换场景过程
        CutsceneManager.Instance.AddTask(
            FadeOutAndLoad(sceneName,callback));
    }

    /// <summary>
    /// Resets the overlay at once, with no fade.
    /// </summary>
    public void ClearFading() {
        Alpha = 0;
        IsFading = false;
    }



    private IEnumerator FadeIn() {
        
        // Clients return at once; the server broadcasts the fade-in by RPC.
        if (!NetworkServer.active) {
            yield break;
        }

        foreach (SCPlayer player in GameManager.GetManager<LogicManager>().GetPlayers())
        {
            if (player.creature != null) {
                player.creature.SetCanNotBeHurt ("FadeIn");
            }

        }
        yield return new WaitUntil(() => {return JRNetworkManager.Instance.IsClientsReady;});

        if (NetworkServer.active) {
            ClientManager.Instance.RpcFadeIn();
        }

        Alpha = 1;
        // Alpha drops by 0.1 per frame, about ten frames. Float error can leave a small leftover,
        // so the value is set to exactly 0 afterwards.
        while (Alpha > 0)
        {
            yield return null;
            Alpha -= 0.1f;
        }
        Alpha = 0;
        IsFading = false;
        fadeInCoroutine = null;

        foreach (SCPlayer player in GameManager.GetManager<LogicManager>().GetPlayers())
        {
            if (player.creature != null) {
                player.creature.SetCanBeHurt ("FadeIn");
            }
        }
    }

    private IEnumerator FadeOutAndLoad(string sceneName,System.Action callback)
    {
        GameManager.GetManager<LogicManager>().PauseGame("SceneTransition");

        Alpha = 0;
        IsFading = true;
        if (NetworkServer.active)
        {
            ClientManager.Instance.RpcFadeOut();
        }

        // Ten steps of 0.1 can fall slightly short of 1 or overshoot it in float arithmetic, hence
        // the assignment of 1 after the loop.
        while (Alpha < 1)
        {
            yield return null;

            Alpha += 0.1f;
        }

        Alpha = 1;
        //等1帧确保逻辑跑完
        yield return null;

        if (NetworkServer.active) {
            ClientManager.Instance.RpcCloseAllLootObject();
        }

        if (callback != null) {
            callback.Invoke();
        }

        if (NetworkServer.active) {
            ClientManager.Instance.RpcFadeOutEnd();
        }

        // IsFading is still true through the load, which is what lets ChangeScene start FadeIn in
        // the next scene.
        JRNetworkManager.Instance.ServerChangeScene(sceneName);
        GameManager.GetManager<LogicManager>().ResumeGame("SceneTransition");
    }
}
