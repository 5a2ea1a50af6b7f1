/*
 * Handlers for a version prompt: one opens the link from Const.GetAppLink, another quits, and
 * releasing Escape also quits.
 */
using UnityEngine;
using Garneto;

public class VersionUpdate : MonoBehaviour {

    public void UpdateGame()
    {
        Application.OpenURL(Const.GetAppLink());
    }
    public void ExitGame()
    {
        Application.Quit();
    }
    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            Application.Quit();
        }
    }

}
