/*
 * Dialog for an incoming play invitation that shows the sender's avatar, bet and message. SetData
 * must run before Show, which resets the buttons and loads the avatar by playerId. Accepting or
 * rejecting swaps the buttons for a spinner and reports the answer through
 * OnlineMessageController. Every outcome clears its isShowingRequest flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class InvitePlayDialog : Dialog {
    string playerId;
    int bet;
    string msg;

    public Text betText;
    public Text msgText;
    public Image avatar;
    public GameObject[] buttons;
    public GameObject spinner;

    public void SetData(string playerId, int bet, string msg) {
        this.playerId = playerId;
        this.bet = bet;
        this.msg = msg;
        betText.text = bet.ToString();
        msgText.text = msg;
    }

    public override void Show() {
        base.Show();
        spinner.SetActive(false);
        foreach(var go in buttons) {
            go.SetActive(true);
        }
        FacebookController.instance.GetImage(this, avatar, playerId, true);
    }

    public void OnAccept() {
        // The balance must exceed the bet: with 100 ruby, a bet of 100 is refused.
        if (bet >= CurrencyController.GetBalance()) {
            Toast.instance.ShowMessage("You need " + bet.ToString() + " ruby to accept!", 1.5f);
            return;
        }
        spinner.SetActive(true);
        foreach (var go in buttons) {
            go.SetActive(false);
        }
        OnlineMessageController.Instance.AcceptStatus(playerId, true, OnSendOK, OnSendFailed);
        
    }

    void OnSendOK() {
        OnlineMessageController.Instance.isShowingRequest = false;
        Close();
    }

    void OnSendFailed() {
        OnlineMessageController.Instance.isShowingRequest = false;
        foreach (var go in buttons) {
            // A failed accept restores the buttons so the player can try again.
            go.SetActive(true);
        }
        spinner.SetActive(false);
    }

    void Rejected() {
        OnlineMessageController.Instance.isShowingRequest = false;
        Close();
    }

    public void OnReject() {
        foreach (var go in buttons) {
            go.SetActive(false);
        }
        spinner.SetActive(true);
        // Rejection closes the dialog whether the send succeeds or fails.
        OnlineMessageController.Instance.AcceptStatus(playerId, false, Rejected, Rejected);
        
    }
}
