/*
 * Runs the main menu: a timed intro coroutine fades I1 to I7 in turn and then starts the menu
 * music, while Update shows StartMission or StartFreeRoam according to the "M" pref. LoadScene
 * switches to a loading screen and, 0.25 seconds later, starts an async load with activation held
 * back. During loading the loadingImages are cycled every LoadingTimePerScreen seconds with a pan
 * and zoom, and the scene is allowed to activate only after progress reaches 0.89 and
 * TotalTimeToLoad seconds have passed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine;

public class Menu : MonoBehaviour
{
    [Header("Intro")]
    public AudioSource IntroSound;

    public RFadeCanvas I1, I2, I3, I4, I5, I6, I7;
    [Header("Menu")]

    //Menu Sound
    public AudioSource MenuSound;

    private bool playMenuMusic;

    public GameObject[] BackButtonCutObjects;
    public GameObject StartMission;
    public GameObject StartFreeRoam;

    [Header("Loading")]
    public bool isLoading;

    public GameObject LoadingObject;
    /// <summary>
    /// loadTimer runs even before loading and resets only on an image swap; totalLoadTimer counts
    /// only while loading.
    /// </summary>
    private float loadTimer;
    private float totalLoadTimer;
    public float LoadingTimePerScreen = 3f;
    public float TotalTimeToLoad = 21f;
    public LoadingImages[] loadingImages;
    /// <summary>
    /// Starting foreground scale of the first image, used to reset every image's foreground.
    /// </summary>
    private Vector3 ForegroundSize;
    public Vector3 ForegroundOffset;
    public float SizeIncreaseSpeed = 1f;
    public float BackgroundZoom = 0.01f;
    private int loadImg;
    private string scenename;
    public MenuMusic LoadingSound;
    internal AsyncOperation _async;

    [System.Serializable]
    public class LoadingImages
    {
        public RFadeCanvas ParentFade;
        public GameObject ForeGround;
        public GameObject BackGround;
    }

    private void Start()
    {
        StartCoroutine(IntroStart());
        // Read before the loop so every foreground gets the first one's scale; loadingImages needs
        // at least one entry.
        ForegroundSize = loadingImages[0].ForeGround.GetComponent<RectTransform>().localScale;
        foreach (LoadingImages L in loadingImages)
        {
            L.ParentFade.Fade = true;
            L.ForeGround.GetComponent<RectTransform>().localScale = ForegroundSize;
            L.BackGround.GetComponent<RectTransform>().localScale = Vector3.one * 1.25f;
        }
        // The first swap in Update advances this by one before any image shows, so the first image
        // is still random.
        loadImg = Random.Range(0,loadingImages.Length);
    }

    // Update is called once per frame
    void Update()
    {
        if (isLoading == false)
        {
            if (PlayerPrefs.GetInt("M") <= 1)
            {
                StartMission.SetActive(true);
                StartFreeRoam.SetActive(false);
            }
            else
            {
                StartMission.SetActive(false);
                StartFreeRoam.SetActive(true);
            }

            // I4, I5 and I6 grow by SizeIncreaseSpeed per second while active; IntroStart
            // deactivates them at the end.
            if (I4.gameObject.activeSelf)
            {
                RectTransform r = I4.GetComponent<RectTransform>();
                r.localScale = r.localScale + Vector3.one * SizeIncreaseSpeed * Time.deltaTime;
            }

            if (I5.gameObject.activeSelf)
            {
                RectTransform r = I5.GetComponent<RectTransform>();
                r.localScale = r.localScale + Vector3.one * SizeIncreaseSpeed * Time.deltaTime;
            }

            if (I6.gameObject.activeSelf)
            {
                RectTransform r = I6.GetComponent<RectTransform>();
                r.localScale = r.localScale + Vector3.one * SizeIncreaseSpeed * Time.deltaTime;
            }

            if (playMenuMusic)
            {
                if(MenuSound.isPlaying == false)
                MenuSound.Play();
            }

            // Outside loading the menu canvas has Fade false and the loading canvas Fade true; the
            // loading branch reverses both.
            GetComponent<RFadeCanvas>().Fade = false;
            LoadingObject.GetComponent<RFadeCanvas>().Fade = true;
            // GetKey is true on every held frame, so BackButtonCutObjects stay hidden while Escape
            // is down.
            if (Input.GetKey(KeyCode.Escape))
            {
                foreach (GameObject g in BackButtonCutObjects)
                {
                    g.SetActive(false);
                }
            }
        }

        loadTimer += Time.deltaTime;

        if (isLoading)
        {
            totalLoadTimer += Time.deltaTime;
            // With the default 3 seconds, every 3 seconds all images fade, deleyLoad resets their
            // scales 0.3 seconds later, and the next image fades back in after 0.35 seconds.
            if (loadTimer > LoadingTimePerScreen)
            {
                loadTimer = 0;
                loadImg++;
                if (loadImg >= loadingImages.Length)
                {
                    loadImg = 0;
                }

                foreach (LoadingImages l in loadingImages)
                {
                    l.ParentFade.Fade = true;
                }

                Invoke("deleyLoad", 0.3f);

                loadingImages[loadImg].ParentFade.DeleyFade(0.35f, false);
            }

            // Animation runs until 0.2 seconds past the swap time: the foreground moves along its
            // own up and right by ForegroundOffset y and x per second and scales by z of itself
            // per second, and the background grows by BackgroundZoom of itself per second.
            if (loadingImages[loadImg].ParentFade != null && loadTimer < LoadingTimePerScreen + 0.2f)
            {
                //foreground anim
                loadingImages[loadImg].ForeGround.GetComponent<RectTransform>().localPosition =
                    loadingImages[loadImg].ForeGround.GetComponent<RectTransform>().localPosition +
                    loadingImages[loadImg].ForeGround.GetComponent<RectTransform>().up * ForegroundOffset.y *
                    Time.deltaTime +
                    loadingImages[loadImg].ForeGround.GetComponent<RectTransform>().right * ForegroundOffset.x *
                    Time.deltaTime;
                RectTransform r = loadingImages[loadImg].ForeGround.GetComponent<RectTransform>();
                r.localScale =
                    r.localScale + loadingImages[loadImg].ForeGround.GetComponent<RectTransform>().localScale *
                    ForegroundOffset.z * Time.deltaTime;
                //background zoom
                RectTransform rr = loadingImages[loadImg].BackGround.GetComponent<RectTransform>();
                rr.localScale = rr.localScale +
                                loadingImages[loadImg].BackGround.GetComponent<RectTransform>().localScale *
                                BackgroundZoom * Time.deltaTime;
            }

            GetComponent<RFadeCanvas>().Fade = true;

            LoadingObject.GetComponent<RFadeCanvas>().Fade = false;
        }

        if (_async != null)
        {
            // The images fade 0.55 seconds before activation is allowed, so with the default 21
            // seconds they go at 20.45 and the scene may switch after 21.
            if (_async.progress >= 0.89f && totalLoadTimer > TotalTimeToLoad - 0.55f)
            {
                foreach (LoadingImages l in loadingImages)
                {
                    l.ParentFade.Fade = true;
                }
            }

            if (_async.progress >= 0.89f && totalLoadTimer > TotalTimeToLoad)
            {
                _async.allowSceneActivation = true;
            }
        }
    }

    /// <summary>
    /// Resets every image's scales to their starting values so the next image begins its pan and
    /// zoom afresh.
    /// </summary>
    private void deleyLoad()
    {
        foreach (LoadingImages l in loadingImages)
        {
            l.ParentFade.Fade = true;
            l.ForeGround.GetComponent<RectTransform>().localScale = ForegroundSize;
            l.BackGround.GetComponent<RectTransform>().localScale = Vector3.one * 1.25f;
        }

        CancelInvoke("deleyLoad");
    }

    /// <summary>
    /// Stops the menu and intro sounds, tells LoadingSound which scene ends its music, plays it,
    /// and defers the async load by 0.25 seconds.
    /// </summary>
    public void LoadScene(string SceneName)
    {
        playMenuMusic = false;
        MenuSound.Stop();

        scenename = SceneName;
        IntroSound.Stop();
        LoadingSound.SceneName = SceneName;
        LoadingSound._musicSource.Play();
        isLoading = true;
        Invoke("loadScene", 0.25f);
    }

    void loadScene()
    {
        // Activation is held so Update decides when the new scene takes over.
        _async = SceneManager.LoadSceneAsync(scenename);
        _async.allowSceneActivation = false;
        CancelInvoke("loadScene");
    }

    /// <summary>
    /// The steps add up to about 14.45 seconds of scaled time before the menu music starts.
    /// </summary>
    IEnumerator IntroStart()
    {
        I1.Fade = false;
        I7.Fade = false;
        I4.gameObject.SetActive(false);
        I5.gameObject.SetActive(false);
        I6.gameObject.SetActive(false);
        yield return new WaitForSeconds(2.5f);
        I1.Fade = true;
        yield return new WaitForSeconds(0.2f);
        I2.Fade = false;
        yield return new WaitForSeconds(2.5f);
        I2.Fade = true;
        yield return new WaitForSeconds(0.2f);
        I3.Fade = false;
        IntroSound.Play();
        yield return new WaitForSeconds(0.2f);
        I4.Fade = false;
        I4.gameObject.SetActive(true);
        yield return new WaitForSeconds(2.75f);
        I4.Fade = true;
        yield return new WaitForSeconds(0.2f);
        I5.Fade = false;
        I5.gameObject.SetActive(true);
        yield return new WaitForSeconds(2.75f);
        I5.Fade = true;
        I3.Fade = true;
        yield return new WaitForSeconds(0.2f);
        I6.Fade = false;
        I6.gameObject.SetActive(true);
        yield return new WaitForSeconds(2.75f);
        I6.Fade = true;
        yield return new WaitForSeconds(0.2f);
        I7.Fade = true;
        I4.gameObject.SetActive(false);
        I5.gameObject.SetActive(false);
        I6.gameObject.SetActive(false);
        playMenuMusic = true;
        MenuSound.Play();
    }
}
