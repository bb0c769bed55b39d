/*
 * Keeps this object through scene loads; once the active scene's name equals SceneName, set by
 * Menu.LoadScene, it lowers the music volume by 1 per second and destroys itself when the volume
 * reaches 0.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

public class MenuMusic : MonoBehaviour
{
    public AudioSource _musicSource;
    public string SceneName;
    // Use this for initialization
    void Start()
    {
        DontDestroyOnLoad(gameObject);
    }

    // Update is called once per frame
    void Update()
    {
        if (SceneManager.GetActiveScene().name == SceneName)
        {
            if (_musicSource)
            {
                _musicSource.volume = Mathf.MoveTowards(_musicSource.volume, 0f, 1f * Time.deltaTime);
                if (_musicSource.volume <= 0f)
                {
                    Destroy(gameObject);
                }
            }
        }
    }
}
