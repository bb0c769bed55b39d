/*
 * Public methods that open a given address or quit the running application.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class OpenUrl : MonoBehaviour
{
    public void OpenTheUrl(string _Address)
    {
        Application.OpenURL(_Address);
    }

    public void Quit()
    {
        Application.Quit();
    }
}
