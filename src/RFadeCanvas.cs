/*
 * While Fade is true, fades the CanvasGroup on the same object toward transparent and makes it
 * non-interactive; while false, fades it toward FadeAmount and makes it interactive. FadeBool
 * flips that flag, and DeleyFade sets it after a delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class RFadeCanvas : MonoBehaviour
{

    CanvasGroup FadeCanvas;
    public bool Fade = true;
    public float FadeAmount = 1;
    public float Timer = 3;

    // Use this for initialization
    void Start()
    {
        FadeCanvas = GetComponent<CanvasGroup>();
    }

    // Update is called once per frame
    void Update()
    {
        if (Fade)
        {
            // Unscaled time keeps the fade running when timeScale is 0; Timer is alpha per second,
            // so a value of 3 clears a fully opaque canvas in about a third of a second.
            FadeCanvas.alpha = Mathf.MoveTowards(FadeCanvas.alpha, 0, Timer * Time.unscaledDeltaTime);
            FadeCanvas.interactable = false;
            FadeCanvas.blocksRaycasts = false;
        }
        else
        {
            FadeCanvas.alpha = Mathf.MoveTowards(FadeCanvas.alpha, FadeAmount, Timer * Time.unscaledDeltaTime);
            FadeCanvas.interactable = true;
            FadeCanvas.blocksRaycasts = true;
        }
    }

    public void FadeBool()
    {
        Fade = !Fade;
    }

    public void DeleyFade(float deleyTime, bool fade)
    {
        StartCoroutine(fadeDeley(deleyTime, fade));
    }
    IEnumerator fadeDeley(float deley, bool fd)
    {
        yield return new WaitForSeconds(deley);
        Fade = fd;
    }
}
