/*
 * Dialog for sending one player a play invitation with a message and a ruby bet. SetData hides the
 * buttons until Update sees the Photon connection settled as connected or disconnected, then shows
 * them once. The bet is read from PlayerPrefs and saved again whenever the player picks one.
 * OnSend checks the balance, shows a spinner and hands the invite to OnlineMessageController,
 * whose callbacks either close the dialog or restore the buttons.
 */
using UnityEngine;
using UnityEngine.UI;

public class InviteRequestDialog : Dialog {
    string playerId;
    public InputField msgText;
    public Image avatar;
    public GameObject[] buttons;
    public GameObject spinner;
    public Text validText;
    public Text playerName;
    /// <summary>
    /// False from SetData until Update first sees a settled Photon state; Show uses it to decide
    /// whether the buttons appear.
    /// </summary>
    bool isCompleteConnected = false;
    public GameObject panelBet;
    public Text betText;
    int bet;

    public void SetData(string id, string name, Sprite avt) {
        isCompleteConnected = false;
        playerId = id;
        playerName.text = name;
        avatar.sprite = avt;
        foreach (var go in buttons) {
            go.SetActive(false);
        }
    }

    public void OnBetClick() {
        panelBet.SetActive(true);
    }

    public void OnBetItemClick(int bet) {
        this.bet = bet;
        betText.text = bet.ToString();
        panelBet.SetActive(false);
        // Saved so the next Show starts with this bet.
        PlayerPrefs.SetInt("DEFAULT_BET", bet);
    }

    void Update() {
        if (!isCompleteConnected) {
            // Any other state means the connection is still changing, so the buttons stay hidden.
            if (PhotonNetwork.connectionState == ConnectionState.Disconnected || PhotonNetwork.connectionState == ConnectionState.Connected) {
                isCompleteConnected = true;
                foreach (var go in buttons) {
                    go.SetActive(true);
                }
            }
        }
    }

    public override void Show() {
        base.Show();
        panelBet.SetActive(false);
        // Defaults to 0 when no bet has been saved.
        bet = PlayerPrefs.GetInt("DEFAULT_BET", 0);
        betText.text = bet.ToString();
        validText.gameObject.SetActive(false);
        spinner.SetActive(false);
        foreach (var go in buttons) {
            go.SetActive(isCompleteConnected);
        }
    }

    public void OnSend() {
        validText.gameObject.SetActive(false);
        // A bet equal to the balance is allowed: 100 ruby covers a bet of 100.
        if (CurrencyController.GetBalance() < bet) {
            validText.gameObject.SetActive(true);
            validText.text = "Your ruby is not enought!";
            return;
        }
        validText.gameObject.SetActive(false);
        for (int i = 0; i < buttons.Length; i++) {
            buttons[i].SetActive(false);
        }
        spinner.SetActive(true);
        OnlineMessageController.Instance.SendInvitePlay(playerId, msgText.text, bet, OnRequestSent, OnRequestFailed);
    }

    void OnRequestSent() {
        Close();
    }

    void OnRequestFailed() {
        // Any failure callback is reported to the player as the target going offline.
        validText.text = "This player has just offline.";
        validText.gameObject.SetActive(true);
        for (int i = 0; i < buttons.Length; i++) {
            buttons[i].SetActive(true);
        }
        spinner.SetActive(false);
    }

    public void OnCancel() {
        Close();
    }
}
