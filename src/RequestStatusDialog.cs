/*
 * Dialog that shows a request-status message. Closing it also loads the scene named by
 * GameMode.Home.
 */
using UnityEngine;
using Facebook.Unity;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class RequestStatusDialog : Dialog {
    public Text msgText;

    public void SetData(string msg)
    {
        msgText.text = msg;
    }
    public void CloseClick()
    {
        Close();
        SceneManager.LoadScene(GameMode.Home.ToString());
    }
}
