/*
 * Loads a scene after fading a black CanvasGroup to opaque, or after a plain delay. ChangeToScene
 * sets the target and starts the fade in Update, which loads the scene once alpha reaches 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class FadeToScene : MonoBehaviour
{
    public string toScene;
    public float fadeSpeed = 5;
    public CanvasGroup blackPanel;

    /// <summary>
    /// changedToScene keeps the load to a single call while alpha stays at 1.
    /// </summary>
    bool startFading, changedToScene;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if(startFading == true)
        {
            // Alpha rises by fadeSpeed per second, so the default of 5 fades from clear in 0.2
            // seconds.
            blackPanel.alpha = Mathf.MoveTowards(blackPanel.alpha, 1, fadeSpeed * Time.deltaTime);
            if(blackPanel.alpha >= 1 && changedToScene == false)
            {
                changedToScene = true;
                SceneManager.LoadScene(toScene);
            }
        }
    }



    public void ChangeToScene(string _scene)
    {
        toScene = _scene;
        startFading = true;
    }

    /// <summary>
    /// Loads after the delay with no fade, using whatever toScene currently holds.
    /// </summary>
    public void DelayChangeScene(float DelayTime)
    {
        StartCoroutine(DelayScene(DelayTime));
    }

    IEnumerator DelayScene(float time)
    {
        yield return new WaitForSeconds(time);
        SceneManager.LoadScene(toScene);
    }

    
    
}
