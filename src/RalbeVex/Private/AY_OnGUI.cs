/*
 * Shows alert dialogs drawn with Unity's immediate-mode GUI, with one, two or three buttons. Each
 * static OpenAlertDialog overload increments a shared counter, creates a GameObject that carries
 * an AY_OnGUI_Helper, and passes the helper the title, the message and a label-to-callback
 * dictionary. The helper picks a dialog class by the number of entries and forwards Init to it. On
 * every OnGUI call the helper has the dialog draw itself and then asks whether a button was
 * pressed. A press runs that button's callback, if there is one, and the helper destroys its
 * GameObject, so a dialog stays on screen until one of its buttons is clicked.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace RalbeVex.Private
{
    /*
     * AlertDialog View
     * 
     * _|_______
     * |        |
     * | Title  |
     * |________|
     * |        |
     * | Body   |
     * |        |
     * |________|
     * |   |   _|______
     * |   |  |        |
     * |OK |  |CANCEL  |
     * |   |  |________|
     * |___|___________|
     * 
     */
    public class AY_OnGUI
    {
        /// <summary>
        /// Counts the dialogs opened so far. Each OpenAlertDialog call increments it before use, so
        /// the first dialog gets 1. The value serves as both the GameObject name suffix and the
        /// draw depth.
        /// </summary>
        static private int guiId = 0;
        /// <summary>
        /// Computed once, when the class is first used, as a twentieth of the screen width (1080
        /// pixels gives 54). It is not recomputed if the screen size changes later.
        /// </summary>
        static private int fontSize = Screen.width / 20;

        private AY_OnGUI instance;
        private const int STATE_DEFAULT = 0;
        private const int STATE_OPEN_ALERT_DIALOG_ONE = 1;
        private const int STATE_OPEN_ALERT_DIALOG_TWO = 2;

        /// <summary>
        /// MonoBehaviour that owns one dialog. Init chooses and sets up the dialog, and Unity's
        /// OnGUI callbacks drive drawing and closing. Until Init assigns a dialog, OnGUI only sets
        /// font sizes.
        /// </summary>
        public class AY_OnGUI_Helper : MonoBehaviour
        {
            IAY_OnGUI alertDialogGUI;

            public AY_OnGUI_Helper()
            {
            }

            /// <summary>
            /// Chooses the dialog by action count: three or more entries give three buttons, two
            /// give two, and one gives one. Entries after the third are ignored. A null or empty
            /// dictionary selects no dialog, and the GameObject is destroyed instead. guiId is
            /// passed through so the dialog can set its draw depth.
            /// </summary>
            public void Init(int guiId, string title, string message, Dictionary<string, Action> actions)
            {
                if (actions != null)
                {
                    if (actions.Count >= 3)
                    {
                        alertDialogGUI = new OpenAlertDialogThreeOnGUI();
                    } else if (actions.Count >= 2)
                    {
                        alertDialogGUI = new OpenAlertDialogTwoOnGUI();
                    } else if (actions.Count >= 1)
                    {
                        alertDialogGUI = new OpenAlertDialogOneOnGUI();
                    }
                }
                if (alertDialogGUI != null)
                {
                    alertDialogGUI.Init(guiId, title, message, actions);
                }
                else
                {
                    Destroy(gameObject);
                }
            }

            /// <summary>
            /// Unity can call this several times per frame, once per GUI event, so the dialog
            /// redraws on each call. The font sizes are written to the global skin here because
            /// GUI.skin is only usable inside OnGUI. The change also affects other labels and
            /// buttons that use that skin.
            /// </summary>
            private void OnGUI()
            {
                GUI.skin.label.fontSize = fontSize;
                GUI.skin.button.fontSize = fontSize;

                if (alertDialogGUI == null)
                {
                    return;
                }

                alertDialogGUI.OnGUI();
                // This check comes after drawing, so a click handled in this same call closes the
                // dialog. Destroy removes the GameObject at the end of the frame, which ends
                // further OnGUI calls.
                if (alertDialogGUI.ShouldCloseWindow())
                {
                    Destroy(gameObject);
                }
            }
        }

        // AlertDialog OnGUI with one button
        private class OpenAlertDialogOneOnGUI : IAY_OnGUI
        {
            /// <summary>
            /// Set only once Init has received at least one action. OnGUI draws nothing before
            /// that.
            /// </summary>
            private bool isInitialized = false;
            private int mGuiId;
            private bool shouldCloseWindow = false;

            private string alertTitle;
            private string alertMessage;
            private string alertCancelLabel;
            private Action alertActionCancel;
            /// <summary>
            /// Scroll offset of the message area. It is kept between calls because
            /// GUILayout.BeginScrollView returns the updated offset each time.
            /// </summary>
            private Vector2 scrollPosition = Vector2.zero;

            public OpenAlertDialogOneOnGUI()
            {
            }

            /// <summary>
            /// Takes the first dictionary entry as the single button's label and callback. With no
            /// entries it returns early and leaves isInitialized false.
            /// </summary>
            public void Init(int guiId, string title, string message, Dictionary<string, Action> actions)
            {
                if (actions == null || actions.Count < 1)
                {
                    return;
                }
                mGuiId = guiId;
                alertTitle = title;
                alertMessage = message;
                // Dictionary Keys and Values enumerate in the same order, so index 0 of each
                // belongs to the same entry.
                alertCancelLabel = actions.Keys.ElementAt(0);
                alertActionCancel = actions.Values.ElementAt(0);
                isInitialized = true;
            }

            public bool ShouldCloseWindow()
            {
                return shouldCloseWindow;
            }

            public void OnGUI()
            {
                if (!isInitialized)
                {
                    return;
                }

                // Each newer dialog has a larger guiId and therefore a lower depth. Unity draws
                // lower depths on top, so the most recently opened dialog covers older ones.
                GUI.depth = -1 * mGuiId;

                // The window is four fifths of the screen wide and a quarter of it high, centred.
                // On a 1080x1920 screen that gives 864x480 at left 108, top 720.
                int windowWidth = Screen.width * 4 / 5;
                int windowHeight = Screen.height / 4;
                int windowTop = (Screen.height - windowHeight) / 2;
                int windowLeft = (Screen.width - windowWidth) / 2;

                // OnGUI Label
                GUIStyle labelGUIStyle = GUI.skin.GetStyle("Label");
                // GetStyle returns the skin's own Label style, so this alignment also applies to
                // every later label drawn with that skin.
                labelGUIStyle.alignment = TextAnchor.UpperCenter;

                GUI.Box(new Rect(windowLeft, windowTop, windowWidth, windowHeight), string.Empty);
                GUILayout.BeginArea(new Rect(windowLeft, windowTop, windowWidth, windowHeight));
                GUILayout.Label(alertTitle, labelGUIStyle);
                GUILayout.Space(5);
                scrollPosition = GUILayout.BeginScrollView(scrollPosition);
                GUILayout.Label(alertMessage, labelGUIStyle);
                GUILayout.EndScrollView();
                // Reserves a strip below the message that is as tall as the buttons.
                GUILayout.Space(windowHeight / 4);
                GUILayout.EndArea();

                // OnGUI Button
                int cancelButtonWidth = windowWidth / 2;
                int cancelButtonHeight = windowHeight / 4;
                // The single button fills the right half of the window's bottom quarter. With the
                // 864x480 window at (108, 720) it is 432x120 at left 540, top 1080, and the left
                // half stays empty.
                int cancelButtonLeft = windowLeft + windowWidth - cancelButtonWidth;
                int cancelButtonTop = windowTop + windowHeight - cancelButtonHeight;
                // GUI.Button returns true only for the event that completes the click, so the
                // callback runs once. A null callback is skipped, and the window is marked for
                // closing either way.
                if (GUI.Button(new Rect(cancelButtonLeft, cancelButtonTop, cancelButtonWidth, cancelButtonHeight), alertCancelLabel)) {
                    if (alertActionCancel != null)
                    {
                        alertActionCancel();
                    }
                    shouldCloseWindow = true;
                }
            }
        }

        // AlertDialog OnGUI with two buttons
        private class OpenAlertDialogTwoOnGUI : IAY_OnGUI
        {
            private bool isInitialized = false;
            private int mGuiId;
            private bool shouldCloseWindow = false;

            private string alertTitle;
            private string alertMessage;
            private string alertOkLabel;
            private string alertCancelLabel;
            private Action alertActionCancel;
            private Action alertActionOk;
            private Vector2 scrollPosition = Vector2.zero;

            public OpenAlertDialogTwoOnGUI()
            {
            }

            /// <summary>
            /// In enumeration order, entry 0 becomes the left OK button and entry 1 the right
            /// cancel button. The two-button OpenAlertDialog overload adds OK first and cancel
            /// second. With fewer than two entries, Init returns and nothing is drawn.
            /// </summary>
            public void Init(int guiId, string title, string message, Dictionary<string, Action> actions)
            {
                if (actions == null || actions.Count < 2)
                {
                    return;
                }
                mGuiId = guiId;
                alertTitle = title;
                alertMessage = message;
                alertCancelLabel = actions.Keys.ElementAt(1);
                alertActionCancel = actions.Values.ElementAt(1);
                alertOkLabel = actions.Keys.ElementAt(0);
                alertActionOk = actions.Values.ElementAt(0);
                isInitialized = true;
            }

            public bool ShouldCloseWindow()
            {
                return shouldCloseWindow;
            }

            public void OnGUI()
            {
                if (!isInitialized)
                {
                    return;
                }

                GUI.depth = -1 * mGuiId;
                
                int windowWidth = Screen.width * 4 / 5;
                int windowHeight = Screen.height / 4;
                int windowTop = (Screen.height - windowHeight) / 2;
                int windowLeft = (Screen.width - windowWidth) / 2;

                // OnGUI Label
                GUIStyle labelGUIStyle = GUI.skin.GetStyle("Label");
                labelGUIStyle.alignment = TextAnchor.UpperCenter;

                GUI.Box(new Rect(windowLeft, windowTop, windowWidth, windowHeight), string.Empty);
                GUILayout.BeginArea(new Rect(windowLeft, windowTop, windowWidth, windowHeight));
                GUILayout.Label(alertTitle, labelGUIStyle);
                GUILayout.Space(5);
                scrollPosition = GUILayout.BeginScrollView(scrollPosition);
                GUILayout.Label(alertMessage, labelGUIStyle);
                GUILayout.EndScrollView();
                GUILayout.Space(windowHeight / 4);
                GUILayout.EndArea();

                // OnGUI Button
                int okButtonWidth = windowWidth / 2;
                int okButtonHeight = windowHeight / 4;
                // OK fills the left half of the bottom quarter and cancel the right half, so the
                // two buttons meet at the window's centre line. On an 864-wide window each is 432
                // wide.
                int okButtonLeft = windowLeft;
                int okButtonTop = windowTop + windowHeight - okButtonHeight;
                if (GUI.Button(new Rect(okButtonLeft, okButtonTop, okButtonWidth, okButtonHeight), alertOkLabel)) {
                    if (alertActionOk != null)
                    {
                        alertActionOk();
                    }
                    shouldCloseWindow = true;
                }

                int cancelButtonWidth = windowWidth / 2;
                int cancelButtonHeight = windowHeight / 4;
                int cancelButtonLeft = windowLeft + windowWidth - cancelButtonWidth;
                int cancelButtonTop = windowTop + windowHeight - cancelButtonHeight;
                if (GUI.Button(new Rect(cancelButtonLeft, cancelButtonTop, cancelButtonWidth, cancelButtonHeight), alertCancelLabel))
                {
                    if (alertActionCancel != null)
                    {
                        alertActionCancel();
                    }
                    shouldCloseWindow = true;
                }
            }
        }

        // AlertDialog OnGUI with three buttons
        private class OpenAlertDialogThreeOnGUI : IAY_OnGUI
        {
            private bool isInitialized = false;
            private int mGuiId;
            private bool shouldCloseWindow = false;

            private string alertTitle;
            private string alertMessage;
            private string alertOkLabel;
            private string alertCancelLabel;
            private string alertNeutralLabel;
            private Action alertActionCancel;
            private Action alertActionOk;
            private Action alertActionNeutral;
            private Vector2 scrollPosition = Vector2.zero;

            public OpenAlertDialogThreeOnGUI()
            {
            }

            /// <summary>
            /// Entry 0 becomes OK on the left, entry 1 cancel on the right and entry 2 neutral in
            /// the middle, which is the order the three-button overload adds them. With fewer than
            /// three entries, Init returns and nothing is drawn.
            /// </summary>
            public void Init(int guiId, string title, string message, Dictionary<string, Action> actions)
            {
                if (actions == null || actions.Count < 3)
                {
                    return;
                }
                mGuiId = guiId;
                alertTitle = title;
                alertMessage = message;
                alertCancelLabel = actions.Keys.ElementAt(1);
                alertActionCancel = actions.Values.ElementAt(1);
                alertOkLabel = actions.Keys.ElementAt(0);
                alertActionOk = actions.Values.ElementAt(0);
                alertNeutralLabel = actions.Keys.ElementAt(2);
                alertActionNeutral = actions.Values.ElementAt(2);
                isInitialized = true;
            }

            public bool ShouldCloseWindow()
            {
                return shouldCloseWindow;
            }

            public void OnGUI()
            {
                if (!isInitialized)
                {
                    return;
                }

                GUI.depth = -1 * mGuiId;

                int windowWidth = Screen.width * 4 / 5;
                int windowHeight = Screen.height / 4;
                int windowTop = (Screen.height - windowHeight) / 2;
                int windowLeft = (Screen.width - windowWidth) / 2;

                // OnGUI Label
                GUIStyle labelGUIStyle = GUI.skin.GetStyle("Label");
                labelGUIStyle.alignment = TextAnchor.UpperCenter;

                GUI.Box(new Rect(windowLeft, windowTop, windowWidth, windowHeight), string.Empty);
                GUILayout.BeginArea(new Rect(windowLeft, windowTop, windowWidth, windowHeight));
                GUILayout.Label(alertTitle, labelGUIStyle);
                GUILayout.Space(5);
                scrollPosition = GUILayout.BeginScrollView(scrollPosition);
                GUILayout.Label(alertMessage, labelGUIStyle);
                GUILayout.EndScrollView();
                GUILayout.Space(windowHeight / 4);
                GUILayout.EndArea();

                // OnGUI Button
                int okButtonWidth = windowWidth / 3;
                int okButtonHeight = windowHeight / 4;
                // Each of the three buttons is a third of the window wide. On an 864-wide window
                // at left 108 they are 288 wide, with OK at 108, neutral at 396 and cancel at 684,
                // so together they span the bottom row.
                int okButtonLeft = windowLeft;
                int okButtonTop = windowTop + windowHeight - okButtonHeight;
                if (GUI.Button(new Rect(okButtonLeft, okButtonTop, okButtonWidth, okButtonHeight), alertOkLabel))
                {
                    if (alertActionOk != null)
                    {
                        alertActionOk();
                    }
                    shouldCloseWindow = true;
                }

                int cancelButtonWidth = windowWidth / 3;
                int cancelButtonHeight = windowHeight / 4;
                int cancelButtonLeft = windowLeft + windowWidth - cancelButtonWidth;
                int cancelButtonTop = windowTop + windowHeight - cancelButtonHeight;
                if (GUI.Button(new Rect(cancelButtonLeft, cancelButtonTop, cancelButtonWidth, cancelButtonHeight), alertCancelLabel))
                {
                    if (alertActionCancel != null)
                    {
                        alertActionCancel();
                    }
                    shouldCloseWindow = true;
                }

                int neutralButtonWidth = windowWidth / 3;
                int neutralButtonHeight = windowHeight / 4;
                // Centred by taking half its width from the window's horizontal midpoint: 108 +
                // 432 - 144 = 396.
                int neutralButtonLeft = windowLeft + windowWidth / 2 - neutralButtonWidth / 2;
                int neutralButtonTop = windowTop + windowHeight - neutralButtonHeight;
                if (GUI.Button(new Rect(neutralButtonLeft, neutralButtonTop, neutralButtonWidth, neutralButtonHeight), alertNeutralLabel))
                {
                    if (alertActionNeutral != null)
                    {
                        alertActionNeutral();
                    }
                    shouldCloseWindow = true;
                }
            }
        }

        /// <summary>
        /// Contract between the helper and the dialog classes. Init is called once with the id and
        /// actions, then OnGUI on each GUI event, and ShouldCloseWindow is polled after each draw.
        /// </summary>
        internal interface IAY_OnGUI
        {
            void Init(int guiId, string title, string message, Dictionary<string, Action> actions);
            void OnGUI();
            bool ShouldCloseWindow();
        }

        /// <summary>
        /// The cancel label and its callback become the only dictionary entry, so the helper builds
        /// a one-button dialog.
        /// </summary>
        public static void OpenAlertDialog(string title, string message, string cancelLabel, Action actionCancel)
        {
            // Incremented before use, so ids start at 1. Each dialog's name, such as
            // AlertDialog_3, and its depth differ from those of earlier dialogs.
            guiId++;
            GameObject alertDialog = new GameObject(string.Format("AlertDialog_{0}", guiId), new[] { typeof(AY_OnGUI_Helper) });
            AY_OnGUI_Helper alertDialogHelper = alertDialog.GetComponent<AY_OnGUI_Helper>();
            alertDialogHelper.Init(guiId, title, message, new Dictionary<string, Action>() {
                { cancelLabel, actionCancel }
            });
        }

        /// <summary>
        /// OK is added before cancel to match the indices the two-button dialog reads. The labels
        /// are dictionary keys, so equal labels make the initializer throw ArgumentException and a
        /// null label throws ArgumentNullException.
        /// </summary>
        public static void OpenAlertDialog(string title, string message, string okLabel, string cancelLabel, Action actionOK, Action actionCancel)
        {
            guiId++;
            GameObject alertDialog = new GameObject(string.Format("AlertDialog_{0}", guiId), new[] { typeof(AY_OnGUI_Helper) });
            AY_OnGUI_Helper alertDialogHelper = alertDialog.GetComponent<AY_OnGUI_Helper>();
            alertDialogHelper.Init(guiId, title, message, new Dictionary<string, Action>() {
                { okLabel, actionOK },
                { cancelLabel, actionCancel }
            });
        }

        /// <summary>
        /// Entries are added as OK, cancel and neutral, which matches the indices the three-button
        /// dialog reads. All three labels must be distinct and non-null because they are dictionary
        /// keys.
        /// </summary>
        public static void OpenAlertDialog(string title, string message, string okLabel, string cancelLabel, string neutralLabel, Action actionOK, Action actionCancel, Action actionNeutral)
        {
            guiId++;
            GameObject alertDialog = new GameObject(string.Format("AlertDialog_{0}", guiId), new[] { typeof(AY_OnGUI_Helper) });
            AY_OnGUI_Helper alertDialogHelper = alertDialog.GetComponent<AY_OnGUI_Helper>();
            alertDialogHelper.Init(guiId, title, message, new Dictionary<string, Action>() {
                { okLabel, actionOK },
                { cancelLabel, actionCancel },
                { neutralLabel, actionNeutral }
            });
        }
    }
}
