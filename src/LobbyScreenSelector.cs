/*
 * Two panel switchers: AuthScreenSelector moves among login, sign-up and reset-password panels,
 * and LobbyScreenSelector among lobby list, store, customization and settings. Each stores the
 * panel it last showed in currScreen and hides it before showing the next. Start shows the first
 * panel and sets currScreen, so the public methods depend on Start having run.
 */
using UnityEngine;
using UnityEngine.UI;

public class AuthScreenSelector : MonoBehaviour
{
    [SerializeField]
    private GameObject login_box;
    [SerializeField]
    private GameObject signup_box;
    [SerializeField]
    private GameObject resetpass_box;
    [SerializeField]
    private GameObject authui_switch;
    [SerializeField]
    private GameObject lobbyui_switch;

    /// <summary>
    /// Only the panel this component last switched on; panels activated elsewhere are not tracked
    /// or hidden here.
    /// </summary>
    private GameObject currScreen;

    private void Start()
    {
        login_box.SetActive(true);
        currScreen = login_box;
    }

    public void ResetPass()
    {
        currScreen.SetActive(false);
        resetpass_box.SetActive(true);
        currScreen = resetpass_box;
    }

    public void SignUp()
    {
        currScreen.SetActive(false);
        signup_box.SetActive(true);
        currScreen = signup_box;
    }

    public void LogIn()
    {
        currScreen.SetActive(false);
        login_box.SetActive(true);
        currScreen = login_box;
    }

    /// <summary>
    /// Hides the current panel and swaps the auth root for the lobby root. currScreen still names
    /// the hidden panel, so a later call hides it again before showing its own.
    /// </summary>
    public void LeaveAuth()
    {
        currScreen.SetActive(false);
        authui_switch.SetActive(false);
        lobbyui_switch.SetActive(true);
    }
}

public class LobbyScreenSelector : MonoBehaviour
{
    [SerializeField]
    private GameObject lobbylist_box;
    [SerializeField]
    private GameObject store_box;
    [SerializeField]
    private GameObject customization_box;
    [SerializeField]
    private GameObject settings_box;

    private GameObject currScreen;

    private void Start()
    {
        lobbylist_box.SetActive(true);
        currScreen = lobbylist_box;
    }

    public void LobbyList()
    {
        currScreen.SetActive(false);
        lobbylist_box.SetActive(true);
        currScreen = lobbylist_box;
    }

    public void Store()
    {
        currScreen.SetActive(false);
        store_box.SetActive(true);
        currScreen = store_box;
    }

    public void Customization()
    {
        currScreen.SetActive(false);
        customization_box.SetActive(true);
        currScreen = customization_box;
    }

    public void Settings()
    {
        currScreen.SetActive(false);
        settings_box.SetActive(true);
        currScreen = settings_box;
    }

    /// <summary>
    /// Hides the current panel without choosing another; currScreen keeps it, so the next switch
    /// hides it again before showing its own.
    /// </summary>
    public void LeaveLobbyScreen()
    {
        currScreen.SetActive(false);
    }
}
