/*
 * Runs a transition from an outgoing view A to an incoming view B by adding itself to B. When the
 * transition finishes it invokes the completion callback and destroys only itself. DoTransit
 * drives AY_Tween from the args hashtable: "Slide" types move both views across the canvas, and
 * the other types move, scale or fade a single reference object. Tween completions reach
 * OnTransitionComplete as messages aimed at B. DoTransitWithViewAnim instead plays named
 * IAY_ViewAnim clips, starts B's clip once A's reaches the blending point, and finishes when each
 * present clip has completed.
 */
using UnityEngine;
using System.Collections;

namespace SYVORIX.UIFrame
{
    public class AY_TransitionEffect : MonoBehaviour
    {
        /// <summary>
        /// Tween duration used whenever the args lack "time".
        /// </summary>
        public static float effectTimeDefault = 0.6f;

        private GameObject gameObjectA;
        private GameObject gameObjectB;

        /// <summary>
        /// Counts finished tweens; the transition ends at 2. Paths where only one tween reports
        /// preset it to 1.
        /// </summary>
        private int completedCount;
        private string effectType;
        private Hashtable effectArgs;
        private System.Action<object> completeCallback;
        private object completeParam;

        private string viewAnimNameA;
        private string viewAnimNameB;
        private IAY_ViewAnim viewAnimA;
        private IAY_ViewAnim viewAnimB;
        /// <summary>
        /// Fraction of A's animation still left when B's clip starts, capped at 1. For example, 0.2
        /// starts B when A reports progress 0.8.
        /// </summary>
        private float animBlendingTime = 0;
        private int animCmplCount = 0;

        /// <summary>
        /// The component lives on goB, so tween "oncomplete" messages aimed at goB reach it; goB
        /// must not be null. A reference of 2 makes B the target of single-object effects, and any
        /// other value makes it A.
        /// </summary>
        public static void Transit(GameObject goA, GameObject goB, int reference, Hashtable args, System.Action<object> onComplete = null, object onCompleteParam = null)
        {
            AY_TransitionEffect transition = goB.AddComponent<AY_TransitionEffect>();
            transition.DoTransit(goA, goB, reference, args, onComplete, onCompleteParam);
        }

        public static void TransitWithViewAnim(GameObject goA, GameObject goB, bool hideBAtBeginning, Hashtable args, System.Action<object> onComplete = null, object onCompleteParam = null)
        {
            AY_TransitionEffect transition = goB.AddComponent<AY_TransitionEffect>();
            transition.DoTransitWithViewAnim(goA, goB, hideBAtBeginning, args, onComplete, onCompleteParam);
        }

        /// <summary>
        /// Each call builds a fresh table, so per-tween keys never leak between tweens. "islocal"
        /// makes the tween positions local to the parent.
        /// </summary>
        private Hashtable CreateTweenArgs()
        {
            Hashtable tweenArgs = new Hashtable();
            tweenArgs["time"] = effectArgs.Contains("time") ? effectArgs["time"] : effectTimeDefault;
            tweenArgs["islocal"] = true;

            if (effectArgs.Contains("easetype")) {
                tweenArgs["easetype"] = effectArgs["easetype"];
            }

            return tweenArgs;
        }

        /// <summary>
        /// Adds an alpha tween next to a move or scale when the type name contains "FadeIn" (from
        /// transparent) or "FadeOut" (to transparent), for example "FromRightFadeIn". It sets no
        /// oncomplete, so it is not counted toward completion.
        /// </summary>
        private void FadeGameObject(GameObject go, string type)
        {
            Hashtable tweenArgs;

            if (type.Contains("FadeIn")) {
                tweenArgs = CreateTweenArgs();
                tweenArgs["alpha"] = 0;
                AY_Tween.UGUIFadeFrom(go, tweenArgs);
            }
            else if (type.Contains("FadeOut")) {
                tweenArgs = CreateTweenArgs();
                tweenArgs["alpha"] = 0;
                AY_Tween.UGUIFadeTo(go, tweenArgs);
            }
        }

        public void DoTransit(GameObject goA, GameObject goB, int reference, Hashtable args, System.Action<object> onComplete = null, object onCompleteParam = null)
        {
            gameObjectA = goA;
            gameObjectB = goB;
            completeCallback = onComplete;
            completeParam = onCompleteParam;

            effectArgs = args;
            // "effect" must be present; a missing key yields null, and ToString then throws.
            effectType = args["effect"].ToString();

            Hashtable argsA = null;
            Hashtable argsB = null;
            Hashtable argsC = null;
            Hashtable argsD = null;

            // The size of the nearest parent canvas gives the default slide distance.
            Canvas canvas = GetComponentInParent<Canvas>();
            Rect rect = canvas.GetComponent<RectTransform>().rect;

            // In a slide, A moves away by one canvas width or height while B enters from the
            // opposite side. For example, with SlideToRight and a width of 1080, A tweens to
            // x+1080 and B starts at x-1080 and moves back to its current x.
            if (effectType.StartsWith("Slide")) {
                // add transition effect; with no view to slide out, the view B slides in alone
                Vector3 posA = goA != null ? goA.transform.localPosition : Vector3.zero;

                if (effectType.Contains("ToRight")) {
                    argsA = CreateTweenArgs();
                    argsA["x"] = posA.x + rect.width;

                    argsB = CreateTweenArgs();
                    argsB["x"] = goB.transform.localPosition.x - rect.width;
                }
                else if (effectType.Contains("ToLeft")) {
                    argsA = CreateTweenArgs();
                    argsA["x"] = posA.x - rect.width;

                    argsB = CreateTweenArgs();
                    argsB["x"] = goB.transform.localPosition.x + rect.width;
                }
                else if (effectType.Contains("ToTop")) {
                    argsA = CreateTweenArgs();
                    argsA["y"] = posA.y + rect.height;

                    argsB = CreateTweenArgs();
                    argsB["y"] = goB.transform.localPosition.y - rect.height;
                }
                else if (effectType.Contains("ToBottom")) {
                    argsA = CreateTweenArgs();
                    argsA["y"] = posA.y - rect.height;

                    argsB = CreateTweenArgs();
                    argsB["y"] = goB.transform.localPosition.y + rect.height;
                }

                // Both tweens report. A's tween runs on A, so it targets B explicitly; B's tween
                // already runs on B. The count starts at 0 and reaches 2.
                if (goA != null && goB != null) {
                    argsA["oncomplete"] = "OnTransitionComplete";
                    argsA["oncompletetarget"] = goB.gameObject;

                    argsB["oncomplete"] = "OnTransitionComplete";

                    AY_Tween.MoveTo(goA.gameObject, argsA);
                    AY_Tween.MoveFrom(goB.gameObject, argsB);
                } else if (goB != null) {
                    completedCount = 1;
                    argsB["oncomplete"] = "OnTransitionComplete";
                    AY_Tween.MoveFrom(goB.gameObject, argsB);
                }
            }
            else {
                GameObject tgtObj = (reference == 2) ? gameObjectB : gameObjectA;
                Hashtable refArgs = null;
                completedCount = 1;

                // The absolute value of "distance" is used; 0, a missing value or an unparseable
                // value means a full canvas width or height. For example, FromLeft with -200
                // starts the target 200 units to the left and moves it back.
                float distance = 0;
                if (effectArgs.Contains("distance")) {
                    float.TryParse(effectArgs["distance"].ToString(), out distance);
                }
                distance = Mathf.Abs(distance);

                Vector2 targetPos = tgtObj.transform.localPosition;

                // "To" types move the target away by the offset, and "From" types bring it from
                // the offset back to its current position. The direction is found by the words
                // Right, Left, Top and Bottom, checked in that order.
                if (effectType.StartsWith("From") || effectType.StartsWith("To"))
                {
                    if (effectType.Contains("Right")) {
                        refArgs = CreateTweenArgs();
                        refArgs["x"] = distance == 0 ? targetPos.x + rect.width : targetPos.x + distance;
                    }
                    else if (effectType.Contains("Left")) {
                        refArgs = CreateTweenArgs();
                        refArgs["x"] = distance == 0 ? targetPos.x - rect.width : targetPos.x - distance;
                    }
                    else if (effectType.Contains("Top")) {
                        refArgs = CreateTweenArgs();
                        refArgs["y"] = distance == 0 ? targetPos.y + rect.height : targetPos.y + distance;
                    }
                    else if (effectType.Contains("Bottom")) {
                        refArgs = CreateTweenArgs();
                        refArgs["y"] = distance == 0 ? targetPos.y - rect.height : targetPos.y - distance;

                    }

                    // If no direction word matches, no tween starts and OnTransitionComplete is
                    // never called.
                    if (refArgs != null)
                    {
                        refArgs["oncomplete"] = "OnTransitionComplete";
                        refArgs["oncompletetarget"] = goB.gameObject;

                        if (effectType.StartsWith("To")) {
                            AY_Tween.MoveTo(tgtObj, refArgs);
                        }
                        else if (effectType.StartsWith("From")) {
                            AY_Tween.MoveFrom(tgtObj, refArgs);
                        }

                        FadeGameObject(tgtObj, effectType);
                    }
                }
                else if (effectType.StartsWith("ZoomOut")) {
                    argsC = CreateTweenArgs();
                    argsC["x"] = 0.1f;
                    argsC["y"] = 0.1f;

                    argsC["oncomplete"] = "OnTransitionComplete";
                    argsC["oncompletetarget"] = goB.gameObject;

                    AY_Tween.ScaleTo(tgtObj, argsC);
                    FadeGameObject(tgtObj, effectType);
                }
                else if (effectType.StartsWith("ZoomIn")) {
                    argsC = CreateTweenArgs();
                    argsC["x"] = 0.1f;
                    argsC["y"] = 0.1f;

                    argsC["oncomplete"] = "OnTransitionComplete";
                    argsC["oncompletetarget"] = goB.gameObject;

                    AY_Tween.ScaleFrom(tgtObj, argsC);
                    FadeGameObject(tgtObj, effectType);
                }
                else if (effectType == "FadeOut") {
                    argsD = CreateTweenArgs();
                    argsD["alpha"] = 0;

                    argsD["oncomplete"] = "OnTransitionComplete";
                    argsD["oncompletetarget"] = goB.gameObject;

                    AY_Tween.UGUIFadeTo(tgtObj, argsD);
                }

                else if (effectType == "FadeIn") {
                    argsD = CreateTweenArgs();
                    argsD["alpha"] = 0;

                    argsD["oncomplete"] = "OnTransitionComplete";
                    argsD["oncompletetarget"] = goB.gameObject;

                    AY_Tween.UGUIFadeFrom(tgtObj, argsD);
                }
            }
        }

        /// <summary>
        /// Called by name through the tween's oncomplete message. Destroy removes only this
        /// component, not either view.
        /// </summary>
        void OnTransitionComplete()
        {
            completedCount++;

            if (completedCount >= 2)
            {
                if (completeCallback != null) {
                    completeCallback(completeParam);
                }

                Destroy(this);
            }
        }

        /// <summary>
        /// A clip counts only when both the animation component and a non-empty clip name exist.
        /// </summary>
        bool HasAnimA()
        {
            return (viewAnimA != null) && (!string.IsNullOrEmpty(viewAnimNameA));
        }

        bool HasAnimB()
        {
            return (viewAnimB != null) && (!string.IsNullOrEmpty(viewAnimNameB));
        }

        /// <summary>
        /// The required count is recomputed on every call. With no clips it is 0, so the transition
        /// finishes at once, and the path with no animation relies on this.
        /// </summary>
        void HandleComplete()
        {
            int cmplCount = 0;
            if (HasAnimA()) cmplCount++;
            if (HasAnimB()) cmplCount++;

            if (animCmplCount >= cmplCount) {
                if (completeCallback != null) {
                    completeCallback(completeParam);
                }

                Destroy(this);
            }
        }

        /// <summary>
        /// B is made fully visible even when it has no clip, which undoes the hiding done at the
        /// start. gameObjectB must carry an AY_View.
        /// </summary>
        void PlayAnimB()
        {
            if (gameObjectB != null) {
                gameObjectB.GetComponent<AY_View>().alpha = 1;
                if (HasAnimB()) {
                    viewAnimB.onComplete.AddListener(OnViewAnimBComplete);
                    viewAnimB.Play(viewAnimNameB);
                }
            }
        }

        void OnViewAnimBComplete(object info)
        {
            viewAnimB.onComplete.RemoveListener(OnViewAnimBComplete);

            animCmplCount++;
            HandleComplete();
        }

        void OnViewAnimAComplete(object info)
        {
            viewAnimA.onComplete.RemoveListener(OnViewAnimAComplete);

            animCmplCount++;
            HandleComplete();
        }

        /// <summary>
        /// info is read as A's progress. The listener is removed first, so B is started only once.
        /// </summary>
        void OnViewAnimAUpdate(object info)
        {
            float currTime = (float)info;
            if (currTime >= 1 - animBlendingTime)
            {
                viewAnimA.onUpdate.RemoveListener(OnViewAnimAUpdate);

                PlayAnimB();
            }
        }

        /// <summary>
        /// Reads "exitanim" as A's clip name, "enteranim" as B's, and "blendingtime" as the
        /// overlap. A blending time that cannot be parsed falls back to 0.
        /// </summary>
        public void DoTransitWithViewAnim(GameObject goA, GameObject goB, bool hideBAtBeginning, Hashtable args, System.Action<object> onComplete = null, object onCompleteParam = null)
        {
            gameObjectA = goA;
            gameObjectB = goB;
            completeCallback = onComplete;
            completeParam = onCompleteParam;

            effectArgs = args;

            if (effectArgs.ContainsKey("enteranim")) {
                viewAnimNameB = effectArgs["enteranim"].ToString();
            }

            if (effectArgs.ContainsKey("exitanim")) {
                viewAnimNameA = effectArgs["exitanim"].ToString();
            }

            if (args.ContainsKey("blendingtime")) {
                try {
                    animBlendingTime = float.Parse(args["blendingtime"].ToString());
                }
                catch {
                    animBlendingTime = 0;
                }
            }

            animBlendingTime = Mathf.Min(animBlendingTime, 1);

            if (gameObjectA != null) {
                viewAnimA = gameObjectA.GetComponent<IAY_ViewAnim>();
            }

            if (gameObjectB != null) {
                viewAnimB = gameObjectB.GetComponent<IAY_ViewAnim>();
            }

            // When neither view has a clip, a warning is logged and the transition completes
            // immediately.
            if (!HasAnimA() && !HasAnimB())
            {
                Debug.LogWarning("no found view animation definition.");
                HandleComplete();
                return;
            }

            // With a clip on A, B can be hidden until A nears its end. Otherwise only B has a
            // clip, and it is shown and played at once.
            if (HasAnimA()) {
                if (hideBAtBeginning && gameObjectB != null) {
                    gameObjectB.GetComponent<AY_View>().alpha = 0;
                }

                viewAnimA.onComplete.AddListener(OnViewAnimAComplete);
                viewAnimA.onUpdate.AddListener(OnViewAnimAUpdate);

                viewAnimA.Play(viewAnimNameA);
            }
            else {
                gameObjectB.GetComponent<AY_View>().alpha = 1;
                viewAnimB.onComplete.AddListener(OnViewAnimBComplete);
                viewAnimB.Play(viewAnimNameB);
            }
        }
    }   
}
