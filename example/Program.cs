// The start: the host's part for the game's first screen. Builds the main menu from the real Menu,
// RFadeCanvas and MenuMusic classes, runs its frames, presses Start Mission after the intro and runs
// until the "Mission" scene is active. It enters no licence key and presets no PlayerPrefs.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

static class Program
{
    /// <summary>
    /// Makes a UI-style object (with a RectTransform) and attaches it without keeping its world
    /// position; a null parent leaves it at the root.
    /// </summary>
    static GameObject Ui(string name, Transform parent = null)
    {
        var g = new GameObject(name, typeof(RectTransform));
        g.transform.SetParent(parent, false);
        return g;
    }

    /// <summary>
    /// The CanvasGroup goes on at alpha 0 before the RFadeCanvas is added, so each slide starts
    /// hidden; the status line later treats alpha above 0.5 as shown.
    /// </summary>
    static RFadeCanvas Fader(string name, Transform parent = null)
    {
        GameObject g = Ui(name, parent);
        g.AddComponent<CanvasGroup>().alpha = 0;
        return g.AddComponent<RFadeCanvas>();
    }

    /// <summary>
    /// The audio stub reports isPlaying only until the given number of seconds of the clip has
    /// played, unless the source loops.
    /// </summary>
    static AudioSource Sound(string name, float seconds)
    {
        var s = new GameObject(name).AddComponent<AudioSource>();
        s.clip = new AudioClip(name, seconds);
        return s;
    }

    static void Main()
    {
        // Resetting first drops any earlier objects and restarts the clock and random seed, so
        // every run starts from the same state.
        Host.Reset();
        GameObject canvas = Ui("MenuCanvas");
        canvas.AddComponent<CanvasGroup>();
        canvas.AddComponent<RFadeCanvas>();
        Menu menu = canvas.AddComponent<Menu>();
        // Seven hidden slides, named I1 to I7, are handed to the menu in that order as I1 to I7.
        RFadeCanvas[] slides = Enumerable.Range(1, 7).Select(i => Fader("I" + i)).ToArray();
        menu.I1 = slides[0]; menu.I2 = slides[1]; menu.I3 = slides[2]; menu.I4 = slides[3];
        menu.I5 = slides[4]; menu.I6 = slides[5]; menu.I7 = slides[6];
        menu.IntroSound = Sound("IntroSound", 12f);
        menu.MenuSound = Sound("MenuSound", 30f);
        menu.StartMission = Ui("Start Mission", canvas.transform);
        menu.StartFreeRoam = Ui("Free Roam", canvas.transform);
        menu.BackButtonCutObjects = new[] { Ui("Settings", canvas.transform) };
        menu.LoadingObject = Fader("Loading").gameObject;
        // Three loading slides sit under LoadingObject, each with a Foreground and a Background
        // child.
        menu.loadingImages = Enumerable.Range(1, 3).Select(i =>
        {
            RFadeCanvas parent = Fader("LoadingSlide" + i, menu.LoadingObject.transform);
            return new Menu.LoadingImages
            {
                ParentFade = parent,
                ForeGround = Ui("Foreground", parent.transform),
                BackGround = Ui("Background", parent.transform),
            };
        }).ToArray();
        AudioSource loading = Sound("LoadingMusic", 60f);
        // The MenuMusic component lives on the LoadingMusic object and is pointed at that same
        // source through _musicSource.
        menu.LoadingSound = loading.gameObject.AddComponent<MenuMusic>();
        menu.LoadingSound._musicSource = loading;

        // Ten screens are watched: the seven intro slides followed by the three loading slides.
        RFadeCanvas[] screens = slides.Concat(menu.loadingImages.Select(l => l.ParentFade)).ToArray();
        bool pressed = false;
        // At most 60 * 120 = 7200 frames of 1/60 s, which is 120 simulated seconds; the loop stops
        // earlier once the active scene is "Mission".
        for (int frame = 0; frame < 60 * 120 && SceneManager.GetActiveScene().name != "Mission"; frame++)
        {
            Host.Frame(1f / 60f);
            // Frames 59, 119, 179 and so on print one status line per simulated second.
            if (frame % 60 == 59)
            {
                // The `s &&` test uses Unity's Object truth check, so screens destroyed by the
                // scene change drop out instead of being read.
                string shown = string.Join(" ", screens.Where(s => s && s.GetComponent<CanvasGroup>().alpha > 0.5f).Select(s => s.name));
                // The menu can be destroyed once the scene changes, so "-" is printed instead of
                // reading its buttons.
                string offered = menu ? (menu.StartMission.activeSelf ? "Start Mission" : "") + (menu.StartFreeRoam.activeSelf ? "Free Roam" : "") : "-";
                Console.WriteLine($"{Time.time,5:0}s  slides: {(shown == "" ? "-" : shown),-14} offered: {offered}" +
                                  $"{(menu && menu.MenuSound.isPlaying ? "  menu music" : "")}{(menu && menu.isLoading ? "  loading" : "")}");
            }
            // The first frame in which the menu music is playing counts as the intro being over;
            // pressed makes sure the button is pressed only once.
            if (!pressed && menu && menu.MenuSound.isPlaying)
            {
                pressed = true;
                Console.WriteLine("Pressing Start Mission");
                // The press is simulated by calling the menu's LoadScene with the scene name
                // directly.
                menu.LoadScene("Mission");
            }
        }
        Console.WriteLine("Active scene: " + SceneManager.GetActiveScene().name);
    }
}
