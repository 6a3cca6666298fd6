/*
 * Plays the opening timeline while the "Basement" scene loads in the background with activation
 * held back. A coroutine counts time up to the timeline's duration and ends early when the child
 * SkipTip raises OnSkip. It then hides the timeline, shows the replacement camera and lets the
 * scene activate.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Playables;

public class OpeningSkip : MonoBehaviour
{
    public PlayableDirector timeline;
    public GameObject replaceCamera;
    private bool isSkip = false;

    // Start is called before the first frame update
    void Start()
    {
        if (replaceCamera != null) replaceCamera.SetActive(false);
        StartCoroutine(LoadBasement());

        GetComponentInChildren<SkipTip>().OnSkip += () => {
            isSkip = true;
        };

    }


    private IEnumerator LoadBasement() {
        BasementScene.WillShowIntro = true;
        AsyncOperation operation = SceneManager.LoadSceneAsync("Basement");
        // With activation held back, Unity's async load stops at progress 0.9 until this is set to
        // true.
        operation.allowSceneActivation = false;

        double timer = 0;
        while (timer < timeline.duration)
        {
            // Uses scaled time, so a zero timeScale pauses the countdown.
            timer += Time.deltaTime;
            if (isSkip)
            {
                timer = timeline.duration;
            }
            yield return 0;
        }

        timeline.gameObject.SetActive(false);
        if (replaceCamera != null) replaceCamera.SetActive(true);

        // Waits until loading has reached its held point before allowing activation.
        while (operation.progress < 0.9f) {
            yield return 0;
        }
        operation.allowSceneActivation = true;

    }
}
