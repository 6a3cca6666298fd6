/*
 * Runs the local multiplayer join screen. On enable, GlobalFunction.AddAllControllerToPlayer is
 * called for the Rewired system player, so a UISubmit press can be traced back to the controller
 * that made it. Each such press hands that controller to the next numbered Rewired player. Update
 * polls every frame and swaps the two tip labels once maxPlayers have joined. From then on, any
 * joined player's submit closes the screen and raises PlayerSelectionStartEvent. Cancelling plays
 * a short bounce, passes controllers to player 0 and deactivates the screen, and isCancel stops
 * the polling while that runs.
 */
using System.Collections.Generic;
using UnityEngine;
using Rewired;
using DG.Tweening;

public class UILocalMultiplay : UIBase {
    public UIDeviceJoin[] joinList;
    public int maxPlayers = 2;
    public GameObject[] tipLabels;

    public RectTransform window;
    /// <summary>
    /// Players in join order. Index i holds Rewired player i and matches joinList[i], and Count
    /// chooses the next player id.
    /// </summary>
    List<Player> joinedPlayers;
    bool isCancel = false;

    protected override void OnEnable() {
        base.OnEnable();
        // Rebuilt on each enable from the system player followed by all Rewired players.
        operablePlayers = new List<Player>() {
            ReInput.players.SystemPlayer
        };
        operablePlayers.AddRange(ReInput.players.AllPlayers);
        isCancel = false;
        // A fresh list on every enable, so reopening the screen starts with nobody joined.
        joinedPlayers = new List<Player>();

        // Pop-in: from 0.1 the window grows to 1.1 in 0.15s, dips to 0.9 in 0.05s, then settles at
        // 1 in 0.05s, 0.25s in all.
        window.localScale = new Vector3(0.1f, 0.1f, 0.1f);
        Sequence s = DOTween.Sequence();
        s.Append(window.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 0.15f));
        s.Append(window.DOScale(new Vector3(0.9f, 0.9f, 0.9f), 0.05f));
        s.Append(window.DOScale(Vector3.one, 0.05f));
        GlobalFunction.AddAllControllerToPlayer(ReInput.players.SystemPlayer);
    }

    protected override void OnDisable() {
        base.OnDisable();
        GlobalFunction.AddPlayerControllerToPlayer(ReInput.players.SystemPlayer, ReInput.players.GetPlayer(0));
    }

    void Update() {
        // Once cancelled, all input is ignored until the closing animation's callback deactivates
        // the object.
        if (isCancel) return;

        // Only when full (for example 2 of 2) does the second tip show and a joined player's
        // submit confirm; the loop breaks after the first confirm.
        if (joinedPlayers.Count == maxPlayers) {
            tipLabels[0].gameObject.SetActive(false);
            tipLabels[1].gameObject.SetActive(true);

            for (int i = 0; i < joinedPlayers.Count; i++) {
                if (joinedPlayers[i].GetButtonDown("UISubmit")) {
                    ConfirmPlayer();
                    break;
                }
            }
        } else {
            tipLabels[0].gameObject.SetActive(true);
            tipLabels[1].gameObject.SetActive(false);
        }

        // A submit on the system player is what joins a new player. This still runs when the
        // screen is full, where AssignNextPlayer only logs and returns.
        if (ReInput.players.SystemPlayer.GetButtonDown("UISubmit")) {
            // The first input source of the press identifies which physical controller was used.
            Controller c = ReInput.players.SystemPlayer.GetCurrentInputSources("UISubmit")[0].controller;
            AssignNextPlayer(c);
        }
    }

    public override void OnUICancel() {
        CancelMultiplayer();
    }

    public void ConfirmPlayer() {
        gameObject.SetActive(false);
        NorbeVex.EventDispatcher.Instance.Raise(new PlayerSelectionStartEvent());
    }

    public void AssignNextPlayer(Controller controller) {
        if (joinedPlayers.Count >= maxPlayers) {
            Debug.Log("Max player limit already reached!");
            return;
        }

        // get a new Player to add the controller to
        int i = joinedPlayers.Count;
        Player p = ReInput.players.GetPlayer(i);

        // Add the controller to the player
        if (controller.type == ControllerType.Keyboard || controller.type == ControllerType.Mouse) {
            GlobalFunction.AddControllerToPlayer(ReInput.controllers.GetControllers(ControllerType.Keyboard)[0], p);
            GlobalFunction.AddControllerToPlayer(ReInput.controllers.GetControllers(ControllerType.Mouse)[0], p);
        } else {
            // The second argument true makes Rewired remove the controller from any other player,
            // including the system player.
            p.controllers.AddController(controller, true);
        }

        joinList[i].Ready(p.controllers.hasKeyboard);
        joinedPlayers.Add(p);
        // Count - 1 is the id just added and Count the player number, so id 0 logs as 1P.
        Debug.Log("Added Rewired Player id " + (joinedPlayers.Count - 1) + " to " + joinedPlayers.Count + "P.");
    }

    public void CancelMultiplayer() {
        isCancel = true;
        // Closing bounce: 1.1 in 0.1s, then back to 1 in 0.15s. The callback runs after these
        // 0.25s.
        Sequence s = DOTween.Sequence();
        s.Append(window.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 0.1f));
        s.Append(window.DOScale(Vector3.one, 0.15f));
        s.AppendCallback(() => {
            GlobalFunction.AddAllControllerToPlayer(ReInput.players.GetPlayer(0));
            gameObject.SetActive(false);
        });
    }
}
