/*
 * Puts Facebook-dependent features behind a connection check and runs the requested one after the
 * player connects. ShowLeaderBoard and ShowInviteDlg act at once when AY_Facebook reports a
 * connection and the device has network. Otherwise they store an Operation in stackedOperation and
 * open the connect dialog. ConnectFBAndDoStackedOperation and TryAgain pass ProcessConnectResult
 * to FBConnector.ConnectFB, which locks the main view behind a loading HUD during the attempt.
 */
using RalbeVex.Public;
using SYVORIX.UIFrame;
using UnityEngine.Events;

public class FBHelper {

    public enum OperationKind {
        Invite,
        LeaderBoard
    }

    public class Operation {
        public OperationKind kind = OperationKind.Invite;
        public object data = null;

        public Operation(OperationKind kind, object data = null) {
            this.kind = kind;
            this.data = data;
        }
    }

    public class FBConnector {
        /// <summary>
        /// True for any reachability other than NotReachable, so carrier data and a local network
        /// both count.
        /// </summary>
        private static bool ifNetReachable {
            get {
                return !(UnityEngine.Application.internetReachability == UnityEngine.NetworkReachability.NotReachable);
            }
        }
        public static bool CheckConnected() {
            return AY_Facebook.IsConnectedAndUpdate();
        }

        public static bool CheckConnectedAndReach() {
            return AY_Facebook.IsConnectedAndUpdate() && ifNetReachable;
        }

        public static void DisConnectFB() {
            AY_Facebook.DisConnect();
            onFBDisconnect.Invoke();
        }

        /// <summary>
        /// callback gets true only when the connect succeeds and the loading HUD was not cancelled
        /// meanwhile; offline, failed and cancelled attempts all report false. Every path hides the
        /// HUD and re-enables the main view before calling back.
        /// </summary>
        public static void ConnectFB(System.Action<bool> callback = null) {
            AY_ViewManager.SetLoadingHud(true, 8f);
            AY_ViewManager.main.SetDisable();
            // Offline: undo the HUD and view lock and fail without calling AY_Facebook.Connect.
            if(ifNetReachable == false) {
                AY_ViewManager.SetLoadingHud(false, 8f);
                AY_ViewManager.main.SetEnable();
                if (callback != null) {
                    callback(false);
                }
                return;
            }
            AY_Facebook.Connect(delegate (bool success) {
                AY_ViewManager.SetLoadingHud(false, 8f);
                AY_ViewManager.main.SetEnable();
                var loadingHud = AY_ViewManager.loadingInstance as LoadingHud;
                // A success that arrives after the player cancelled the loading HUD is reported as
                // false and raises no onFBConnect.
                if (success == true && loadingHud.IsCancelled() == false) {
                    onFBConnect.Invoke();
                    if (callback != null) {
                        callback(success);
                    }
                }
                else if (callback != null) {
                    callback(false);
                }
            });
        }
    }
    /// <summary>
    /// Holds at most one pending request, and a newer Show call replaces it. It is cleared only
    /// after a successful connect, so after a failure TryAgain can still perform it.
    /// </summary>
    public static Operation stackedOperation = null;
    public static UnityEvent onFBConnect = new UnityEvent();
    public static UnityEvent onFBDisconnect = new UnityEvent();
    private static System.Action<bool> ProcessConnectResult = delegate (bool success) {
        if (success == true) {
            // Refreshes the remote record on every successful connect, even with no pending
            // operation.
            GameApp.player.GetRemoteRecoder();
            if (stackedOperation != null) {
                if (stackedOperation.kind == OperationKind.Invite) {
                    AY_ViewManager.main.PopupDialogByDef("InviteDialog");
                }
                else if (stackedOperation.kind == OperationKind.LeaderBoard) {
                    AY_ViewManager.main.GotoScreenForward("LeaderBoardScreen");
                }
                stackedOperation = null;
            }
        }
        else {
            // stackedOperation is left in place here.
            AY_ViewManager.main.PopupDialogByDef("FBFailedDialog");
        }
    };

    public static void DisConnectFB() {
        FBConnector.DisConnectFB();
    }
    public static void ConnectFBAndDoStackedOperation() {
        FBConnector.ConnectFB(ProcessConnectResult);
    }
    public static void TryAgain() {
        FBConnector.ConnectFB(ProcessConnectResult);
    }

    public static void ShowLeaderBoard() {
        // Needs both a Facebook connection and network reachability; otherwise the request waits
        // for a successful connect.
        if (FBConnector.CheckConnectedAndReach()) {
            GameApp.player.GetRemoteRecoder();
            AY_ViewManager.main.GotoScreenForward("LeaderBoardScreen");
        }
        else {
            stackedOperation = new Operation(OperationKind.LeaderBoard);
            AY_ViewManager.main.PopupDialogByDef("FBDialog");
        }
    }
    public static void ShowInviteDlg() {
        if (FBConnector.CheckConnectedAndReach()) {
            AY_ViewManager.main.PopupDialogByDef("InviteDialog");
        }
        else {
            stackedOperation = new Operation(OperationKind.Invite);
            AY_ViewManager.main.PopupDialogByDef("FBDialog");
        }
    }
}
