/*
 * Plays named UI animation timelines, described by an XML text asset, on the transforms beneath
 * this component. ParseData reads the XML into variables and into timelines of time-sorted key
 * points. Each key point holds elements that point at child objects found by their relative path.
 * InitVars then evaluates every variable and every numeric parameter expression into a plain
 * string value. Play starts one timeline, and Update advances its clock each frame, fires the next
 * due key point by applying instant property changes or launching AY_Tween tweens, and raises
 * onUpdate with progress and onComplete at the end. The expected order is ParseData, InitVars,
 * then Play, because each later step reads the dictionary, child list and values the earlier ones
 * fill.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Text.RegularExpressions;
using UnityEngine.UI;
using SYVORIX.UIFrame;
using RalbeVex.Utils;
using RalbeVex.Public;

namespace SYVORIX.UIFrame{
	/// <summary>
	/// Only one timeline runs at a time; its state lives in _runningInfo and is replaced whenever
	/// Play starts another.
	/// </summary>
	public class AY_ViewAnim : MonoBehaviour,IAY_AnimClip, IAY_ViewAnim{
		[SerializeField]
		bool m_staticValue = true;
		[SerializeField]
		TextAsset m_EffectAsset;
		/// <summary>
		/// Named curves that an "easetype" parameter can select by writing "@" followed by the
		/// curve name instead of an ease type name.
		/// </summary>
		[SerializeField]
		CurveEntity[] m_Curves;
		/// <summary>
		/// Overwritten wholesale by ParseData; GetTimeline searches it by name and the first match
		/// wins.
		/// </summary>
		[SerializeField]
		TimelineEntity[] m_Timelines;

		/// <summary>
		/// Playback state of the timeline started by Play; keyIndex is the next key point to fire,
		/// and runningTime is seconds since Play.
		/// </summary>
		public class RunningInfo  {
			public float runningTime;
			public TimelineEntity timeline;
			public bool completed ;
			public bool isPlaying;
			public int keyIndex;
			public bool[] playedKeyPoints = new bool[0];
		}

		/// <summary>
		/// Invoked by Update with the timeline name once the timeline finishes.
		/// </summary>
		OnEffectEvent _onComplete = new OnEffectEvent();
		/// <summary>
		/// Invoked by Play with the timeline name, after the first Update step has already run.
		/// </summary>
		OnEffectEvent _onBegin = new OnEffectEvent();
		/// <summary>
		/// Invoked every playing frame with progress, runningTime divided by the timeline duration.
		/// </summary>
		OnEffectEvent _onUpdate = new OnEffectEvent();

		public  OnEffectEvent onComplete
		{
			get{
				return _onComplete;
			}
		}


		public  OnEffectEvent onBegin
		{
			get{
				return _onBegin;
			}
		}

		public  OnEffectEvent onUpdate
		{
			get{
				return _onUpdate;
			}
		}



		XmlElement rootElem;
		/// <summary>
		/// Every transform under this object, inactive ones and this transform included, gathered
		/// by ParseData; FindTransform searches only this array, so objects added later are not
		/// found until ParseData runs again.
		/// </summary>
		Transform[] childrenTransform;

		RunningInfo _runningInfo ;

		public RunningInfo runningInfo
		{
			get{ 
				return _runningInfo;
			} 
		}

		public void ParseData(){
			// With no asset it returns before touching anything, so previously serialized
			// timelines stay in place. The XML root must contain a Vars element, because its Var
			// children are read without a null check.
			if (m_EffectAsset == null) {
				return;
			}

			childrenTransform  = this.transform.GetComponentsInChildren<Transform>(true);

			XmlDocument doc =  new XmlDocument();
			doc.XmlResolver = null;
			XmlReaderSettings settings = new XmlReaderSettings();
			settings.IgnoreComments = true;
			settings.IgnoreWhitespace  = true;
			doc.LoadXml (m_EffectAsset.text);


			rootElem = doc.DocumentElement;
			// Cleared so that a second parse drops variables from the previous asset; a repeated
			// name below keeps its last definition.
			varDict.Clear();
			XmlElement varsElem = rootElem.SelectSingleNode ("Vars") as XmlElement;
			var xmlNodeList =  varsElem.SelectNodes("Var");
			for (int i = 0; i < xmlNodeList.Count; i++) {
				var varEntity = new VarEntity();
                XmlElement cur = xmlNodeList[i] as XmlElement;
				varEntity.name = cur.GetAttribute ("name");
                varEntity.type = ConvertVarType(cur.GetAttribute("type"));
                varEntity.valueExp = cur.GetAttribute("value");

                if (varDict.ContainsKey(varEntity.name)) {
					varDict [varEntity.name] = varEntity;
				} else {
					varDict.Add (varEntity.name, varEntity);
				}
			}



			var timelineList = rootElem.SelectNodes ("Timeline");
			List<TimelineEntity> timelinesTemp = new List<TimelineEntity> ();
			for (int i = 0; i < timelineList.Count; i++) {
				var timeline = new TimelineEntity ();
                XmlElement cur = timelineList[i] as XmlElement;
				var keyPointList = timelineList [i].SelectNodes ("KeyPoint");
				List<AnimKeyPoint> keyPointListTemp = new List<AnimKeyPoint> ();
				float maxDuration = 0;
				for (int j = 0; j < keyPointList.Count; j++) {
					var keyPoint = new AnimKeyPoint ();
                    XmlElement curKeyPoint = keyPointList[j] as XmlElement;
                    ParseKeyPoint (curKeyPoint, keyPoint);
					keyPointListTemp.Add (keyPoint);
					// A timeline lasts until its latest key point ends: a key point at time 0.5
					// whose longest element time is 1.2 ends at 1.7.
					maxDuration = Mathf.Max (maxDuration, keyPoint.time + keyPoint.duration);
				}
				timeline.duration = maxDuration;
				timeline.name = cur.GetAttribute ("name");
				// Sorting matters because Update only looks at keyPoints[keyIndex]; a later key
				// point placed first would hold back earlier ones.
				keyPointListTemp.Sort (delegate(AnimKeyPoint a, AnimKeyPoint b) {
					return a.time.CompareTo (b.time);
				});
				timeline.keyPoints = keyPointListTemp.ToArray ();
				timelinesTemp.Add (timeline);
			}
			m_Timelines = timelinesTemp.ToArray ();
		}

        /// <summary>
        /// Every attribute except type and target becomes a raw parameter, so name and time also
        /// reach RunTweens as parameters. The key point's duration is the largest element time
        /// attribute, or 0 if there is none.
        /// </summary>
        private void ParseKeyPoint (XmlElement keyElem, AnimKeyPoint animKeyPoint) {
            var animElementList = new List<AnimElement> ();
			var elemList = keyElem.SelectNodes ("Element");
			float maxDuration = 0;
			for (int i = 0; i < elemList.Count; i++) {
                XmlElement elem = elemList[i] as XmlElement;
				var animElem = new AnimElement ();
				var atts = elem.Attributes;
				var animParams = new List<AnimParam> ();
				for (int j = 0; j < atts.Count; j++) {
                    if(atts[j].Name != "type" && atts[j].Name != "target")
                    {

                        var animParam = new AnimParam();
                        animParam.name = atts[j].Name;
                        animParam.valueExp = atts[j].Value;

                        animParams.Add(animParam);
                    }
					
				}
				animElem.animParams = animParams.ToArray ();
				animElem.name = elem.GetAttribute ("name");
				animElem.type = elem.GetAttribute ("type");
				if (elem.HasAttribute ("time")) {
					float time = 0;
					// TryParse leaves 0 on failure, so a time written as an expression such as
					// "@t" adds nothing to the duration.
					float.TryParse (elem.GetAttribute ("time"), out time);
					maxDuration = Mathf.Max (maxDuration, time);
				}


				// Delay and Sound elements have no target. The others resolve their target by a
				// path relative to this object; a missing one is logged and leaves target null.
				if (elem.GetAttribute ("type") != "Delay" && elem.GetAttribute ("type") != "Sound") {
					Transform trans = FindTransform (elem.GetAttribute ("target"));
					if (trans != null) {
						animElem.target = trans.gameObject;
					} else {
						Debug.LogError ("No found GameObject:" + elem.GetAttribute ("target"));
					}		
				}
				animElementList.Add (animElem);
			}
			animKeyPoint.animElements = animElementList.ToArray ();

			animKeyPoint.duration = maxDuration;
			// A missing or non-numeric key point time becomes 0, so that key point fires on the
			// first frame.
			float.TryParse (keyElem.GetAttribute ("time"), out animKeyPoint.time);
		}

        // 初始化变量的值
		public void InitVars(){
			// Each valueExp must be non-empty, because its first character is read to detect an
			// "@" reference.
			foreach (var varName in varDict.Keys) {
				var curValue = varDict [varName];
				string varValueStr = curValue.valueExp;
				// A value such as "@Panel/Icon->posX" splits on '-' and '>' with empty entries
				// removed into ["Panel/Icon","posX"] and copies that child's current local x;
				// "posY" copies y, and any other suffix leaves the value unset.
				if (varValueStr.Substring (0, 1) == "@") {
					varValueStr = varValueStr.Substring (1, varValueStr.Length - 1);
					var arr = varValueStr.Split (new char[] {
						'-',
						'>'
					}, System.StringSplitOptions.RemoveEmptyEntries);
					var trans = FindTransform (arr [0]);
					if (arr [1] == "posX") {
						curValue.value = trans.localPosition.x.ToString ();
					} else if (arr [1] == "posY") {
						curValue.value = trans.localPosition.y.ToString ();
					}
				} else if (curValue.type == VarType.Int || curValue.type == VarType.Float) {
					curValue.value = EvalExpression (varValueStr).ToString ();
				} else {
					curValue.value = varValueStr;
				}
			}

			foreach (var timeline in m_Timelines) {
				foreach (var keyPoint in timeline.keyPoints) {
					foreach (var elem in keyPoint.animElements) {
						foreach (var param in elem.animParams) {
							// Active elements keep every parameter verbatim, since their "value"
							// is a boolean text such as "true" read later by AsBool.
							if (elem.type != "Active") {
								string lowerName = param.name.ToLower ();
								// Only these names, compared case-insensitively, are evaluated as
								// numbers; others such as easetype or action keep their raw text.
								if (lowerName == "time" || lowerName == "x" || lowerName == "y" || lowerName == "z" || lowerName == "alpha" ||
								    lowerName == "value" || lowerName == "r" || lowerName == "g" || lowerName == "b" || lowerName == "a") {
								
									param.value = EvalExpression(param.valueExp).ToString ();
								}else{
									param.value = param.valueExp ;
								}
							} else {
								param.value = param.valueExp ;
							}
						}
					}

				}	
			}
		}

		/// <summary>
		/// Matches the name case-insensitively against the enum names and casts the matching
		/// position; a name with no match yields the cast of -1.
		/// </summary>
		AY_Tween.EaseType ConvertEaseType(string name)
        {
            string[] names = System.Enum.GetNames(typeof(AY_Tween.EaseType));
            int index = -1;
            for (int i = 0; i < names.Length; i++)
            {
                if (names[i].ToLower() == name.ToLower())
                {
                    index = i;
                    break;
                }
            }
            return (AY_Tween.EaseType)index;
		}

		/// <summary>
		/// Returns null when no curve has this name; the first matching entry wins.
		/// </summary>
		AnimationCurve GetAnimCurve(string name){
			AnimationCurve anCurve = null;
			for (int i = 0; i < m_Curves.Length; i++) {
				if (m_Curves [i].name == name) {
					anCurve = m_Curves [i].curve;
					break;
				}
			}
			return anCurve;
		}

		string ReplaceVars(string str){
            // Captures the text after an '@' up to the next +, -, * or / or the end, so "@w/2"
            // yields the name "w".
            Regex regexAt = new Regex("(?<=(@))[.\\s\\S]*?(?=(\\+|\\-|\\*|\\/|$))", RegexOptions.Multiline | RegexOptions.Singleline);
			string retStr = str;
			// Each pass substitutes one variable name; with w holding "100", "@w/2" becomes
			// "100/2", and the loop ends once no '@' remains.
			while(retStr.Contains("@")){
				string varName = regexAt.Match (retStr).Value;
				Regex tempRegex = new Regex("@" + varName);
				if (varDict.ContainsKey (varName)) {
					retStr = tempRegex.Replace (retStr, varDict [varName].value);
				} else {
					// An unknown variable becomes 0, so "@missing*2" turns into "0*2".
					retStr = tempRegex.Replace (retStr,"0");
				}

			}
			return retStr ;
		}


		/// <summary>
		/// Keyed by variable name: ParseData fills it, InitVars sets each value, and ReplaceVars
		/// reads the values.
		/// </summary>
		Dictionary<string, VarEntity> varDict = new Dictionary<string, VarEntity> ();

		public enum VarType{
			Int,
			Float,
			String,
			Bool,
		}
		/// <summary>
		/// valueExp is the raw XML text and value the result InitVars stores; each As getter
		/// returns 0 or false when value does not parse.
		/// </summary>
		public class VarEntity{
			public string name ;
			public VarType type ;
			public string value;
			public string valueExp;
			public float AsFloat
            {
				get
                {
					float result;
					float.TryParse(value, out result);
					return result;
				}
			}
			public int AsInt
            {
				get
                {
					int result;
					int.TryParse(value, out result);
					return result;
				}
			}
            public bool AsBool
            {
				get
                {
					bool result;
					bool.TryParse(value, out result);
					return result;
				}
			}
		}

		/// <summary>
		/// Case-insensitive match against the VarType names; an unknown type yields the cast of -1.
		/// </summary>
		VarType ConvertVarType(string typeStr)
        {
            string[] names = System.Enum.GetNames(typeof(VarType));
            int index = -1;
            for (int i = 0; i < names.Length; i++)
            {
                if (names[i].ToLower() == typeStr.ToLower())
                {
                    index = i;
                    break;
                }
            }
            return (VarType)index;
		}

		RalbeVex.Utils.ExpressionParser expParser =new RalbeVex.Utils.ExpressionParser();

		float EvalExpression(string expStr){
            float retValue = 0;
            if (string.IsNullOrEmpty(expStr))
                return retValue;
            if (expStr.Substring(0, 1) == "{" && expStr.Substring(expStr.Length - 1, 1) == "}")
            {
                expStr = expStr.Substring(1, expStr.Length - 2);
            }

			if (expStr.Contains ("@")) {
				expStr = ReplaceVars (expStr);
			}

			Regex regexMultipleParams = new Regex (string.Empty);
			if (regexMultipleParams.IsMatch (expStr)) {
                var exp = expParser.EvaluateExpression (expStr);
                retValue = (float)exp.Value;

            } else {
                float.TryParse(expStr, out retValue);
            }

			return retValue;

		}

		/// <summary>
		/// Builds a slash-separated path from trans up to, but not including, this transform: Icon
		/// under Panel under this object gives "Panel/Icon". For this transform itself the path is
		/// just its own name.
		/// </summary>
		string RetrievePath(Transform trans){
			var tempTrans = trans ;

			string path = tempTrans.name;
			while( tempTrans.parent != null && tempTrans != this.transform)
			{
				tempTrans = tempTrans.parent;
				if(tempTrans != this.transform){
					path = tempTrans.name + "/" + path;
				}

			}
			return path;
		}

		/// <summary>
		/// Linear scan that rebuilds each child's path and returns the first match, or null. It
		/// depends on childrenTransform from ParseData.
		/// </summary>
		Transform FindTransform(string path){
			Transform retTrans = null;
			for (int i = 0; i < childrenTransform.Length; i++) {
				if(RetrievePath (childrenTransform [i]) == path){
					retTrans = childrenTransform [i];
					break;
				}
			}
			return retTrans ;
		}

		/// <summary>
		/// Builds the tween argument table. An "easetype" starting with '@' becomes a named curve,
		/// which is null if the name is unknown; otherwise it becomes an ease type. Every other
		/// parameter, name included, is parsed as a float and becomes 0 when it is not numeric.
		/// </summary>
		void RunTweens(AnimElement animElem){
			Hashtable tableTween = new Hashtable ();
			foreach (var param in animElem.animParams) {
				if (param.name == "easetype") {
					if (param.value.StartsWith ("@")) {
						tableTween [param.name] = GetAnimCurve (param.value.Substring (1, param.value.Length - 1));
					} else {
						tableTween [param.name] = ConvertEaseType (param.value);
					}
				} else {
					tableTween [param.name] = AnimParam.AsFloat (param);
				}
			}

			// Move tweens are always run in local space.
			if (animElem.type.StartsWith ("Move")) {
				tableTween ["islocal"] = true;
			}

            if (animElem.type == AnimType.MOVE_TO) {
				AY_Tween.MoveTo (animElem.target, tableTween);
			} else if (animElem.type == AnimType.MOVE_FROM) {
				AY_Tween.MoveFrom (animElem.target, tableTween);
			}

			if (animElem.type == AnimType.SCALE_TO) {
				AY_Tween.ScaleTo (animElem.target,tableTween);
			} else if (animElem.type == AnimType.SCALE_FROM) {
				AY_Tween.ScaleFrom (animElem.target, tableTween);
			}

			if (animElem.type == AnimType.ROTATE_TO) {
				AY_Tween.RotateTo (animElem.target, tableTween);
			} else if (animElem.type == AnimType.ROTATE_FROM) {
				AY_Tween.RotateFrom (animElem.target, tableTween);
			} else if (animElem.type == AnimType.UGUI_FADE_TO) {
				AY_Tween.UGUIFadeTo (animElem.target, tableTween);
			} else if (animElem.type == AnimType.UGUI_FADE_FROM) {
				AY_Tween.UGUIFadeFrom (animElem.target, tableTween);
			} else if (animElem.type == AnimType.COLOR_TO) {
				AY_Tween.ColorTo (animElem.target, tableTween);
			} else if (animElem.type == AnimType.COLOR_FROM) {
				AY_Tween.ColorFrom (animElem.target, tableTween);
			}
		}



		/// <summary>
		/// The first ten names are tween types run by RunTweens; Update passes the rest to
		/// ApplyProperties, which sets them at once.
		/// </summary>
		public class AnimType{
			

			public const string MOVE_TO = "MoveTo";
			public const string MOVE_FROM = "MoveFrom";
            public const string SCALE_TO = "ScaleTo";
			public const string SCALE_FROM = "ScaleFrom";
			public const string ROTATE_TO = "RotateTo";
			public const string ROTATE_FROM = "RotateFrom";
			public const string UGUI_FADE_TO = "UGUIFadeTo";
			public const string UGUI_FADE_FROM = "UGUIFadeFrom";
			public const string COLOR_TO = "ColorTo";
			public const string COLOR_FROM = "ColorFrom";

			public const string ACTIVE = "Active";
			public const string ALPHA = "Alpha";
			public const string POSITION= "Position";
			public const string SCALE= "Scale";
			public const string ROTATION = "Rotation";
			public const string COLOR = "Color";
			public const string PARTICLE = "Particle";
			public const string ANIM_CLIP = "AnimClip";
			public const string SOUND = "Sound";
			public const string DELAY = "Delay";
		}

		/// <summary>
		/// Sets the element's effect immediately. A Delay element matches no branch and changes
		/// nothing; it only lengthens its key point through its time attribute.
		/// </summary>
		void ApplyProperties(AnimElement elem){
			if (elem.type == AnimType.ACTIVE) {
				elem.target.SetActive (AnimParam.AsBool (GetAnimParam (elem, "value")));
			} else if (elem.type == AnimType.ALPHA) {
				// An Alpha element adds a CanvasGroup when the target lacks one, and that
				// component stays on the object afterwards.
				var canGroup = elem.target.GetComponent<CanvasGroup> ();
				if (canGroup == null) {
					canGroup = elem.target.AddComponent<CanvasGroup> ();
				}
				canGroup.alpha = AnimParam.AsFloat (GetAnimParam (elem, "value"));
			} else if (elem.type == AnimType.POSITION) {
				// Only the axes that are given get overwritten, so a Position with only x="10"
				// keeps the current y and z.
				var locaPos = elem.target.transform.localPosition;
				var paramX = GetAnimParam (elem, "x");
				var paramY = GetAnimParam (elem, "y");
				var paramZ = GetAnimParam (elem, "z");
				if (paramX != null) {
					locaPos.x = AnimParam.AsFloat (paramX);
				}
				if (paramY != null) {
					locaPos.y = AnimParam.AsFloat (paramY);
				}
				if (paramZ != null) {
					locaPos.z = AnimParam.AsFloat (paramZ);
				}
				elem.target.transform.localPosition = locaPos;
			} else if (elem.type == AnimType.ROTATION) {
				// Rotation is edited per axis in Euler angles and rebuilt with Quaternion.Euler.
				var locaRot = elem.target.transform.localRotation.eulerAngles;
				var paramX = GetAnimParam (elem, "x");
				var paramY = GetAnimParam (elem, "y");
				var paramZ = GetAnimParam (elem, "z");
				if (paramX != null) {
					locaRot.x = AnimParam.AsFloat (paramX);
				}
				if (paramY != null) {
					locaRot.y = AnimParam.AsFloat (paramY);
				}
				if (paramZ != null) {
					locaRot.z = AnimParam.AsFloat (paramZ);
				}
				elem.target.transform.localRotation = Quaternion.Euler (locaRot);
			} else if (elem.type == AnimType.SCALE) {
				var localScale = elem.target.transform.localScale;
				var paramX = GetAnimParam (elem, "x");
				var paramY = GetAnimParam (elem, "y");
				var paramZ = GetAnimParam (elem, "z");
				if (paramX != null) {
					localScale.x = AnimParam.AsFloat (paramX);
				}
				if (paramY != null) {
					localScale.y = AnimParam.AsFloat (paramY);
				}
				if (paramZ != null) {
					localScale.z = AnimParam.AsFloat (paramZ);
				}
				elem.target.transform.localScale = localScale;
			} else if (elem.type == AnimType.COLOR) {
				// A Color element whose target has no Graphic component is ignored.
				var uiGraphic = elem.target.GetComponent<Graphic> ();
				if (uiGraphic != null) {
					var col = uiGraphic.color;
					var paramR = GetAnimParam (elem, "r");
					var paramG = GetAnimParam (elem, "g");
					var paramB = GetAnimParam (elem, "b");
					var paramA = GetAnimParam (elem, "a");
					if (paramR != null) {
						col.r = AnimParam.AsFloat (paramR);
					}
					if (paramG != null) {
						col.g = AnimParam.AsFloat (paramG);
					}
					if (paramB != null) {
						col.b = AnimParam.AsFloat (paramB);
					}
					if (paramA != null) {
						col.a = AnimParam.AsFloat (paramA);
					}
					uiGraphic.color = col;
				}
			} else if (elem.type == AnimType.PARTICLE) {
				// Particle, AnimClip and Sound elements need an "action" parameter, because its
				// value is read without a null check.
				string action = GetAnimParam (elem, "action").value.ToLower ();
				var stopOnComplete = GetAnimParam (elem, "stopOnComplete");
				var particleSys = elem.target.GetComponent<ParticleSystem> ();
				if (particleSys != null) {
					if (action == "play") {
						// Playing reactivates the object and rewinds the system to time 0, so a
						// replay starts from the beginning.
						elem.target.SetActive (true);
						particleSys.time = 0;
						particleSys.Play ();
						// The system is stopped after its run when stopOnComplete is absent or
						// "true"; "false" leaves it playing.
						if (stopOnComplete == null || AnimParam.AsBool (stopOnComplete) == true) {
							StartCoroutine (StopParticleOnComplete (particleSys));
						}
					} else if (action == "stop") {
						particleSys.Stop ();
						particleSys.gameObject.SetActive (false);
					}
				}
			} else if (elem.type == AnimType.ANIM_CLIP) {
				string action = GetAnimParam (elem, "action").value.ToLower ();
				var animClip = elem.target.GetComponent<IAY_AnimClip> ();
				if (animClip != null) {
					var animName = GetAnimParam (elem, "animName");
					// Passes the animName parameter, or null when it is absent, to the target's
					// IAY_AnimClip.
					animClip.Play (animName != null ? animName.value : null);
				}
			} else if (elem.type == AnimType.SOUND) {
				string action = GetAnimParam (elem, "action").value.ToLower ();
				if (action == "play") {
					// Plays the clip named by the "name" parameter, and only when the action is
					// "play".
					AY_AudioMgr.PlaySoundByUnity (GetAnimParam (elem, "name").value);
				}

			}
		}

		IEnumerator StopParticleOnComplete(ParticleSystem particle){
			// Waits for the system duration plus its start lifetime, for example 2 s plus 1 s
			// gives 3 s, so the last particles can finish before the object is deactivated.
			yield return new WaitForSeconds(particle.duration + particle.startLifetime);
			particle.Stop ();
			particle.gameObject.SetActive (false);
		}

		protected void Update(){
			if (_runningInfo != null && _runningInfo.isPlaying == true) {
				var timeline = _runningInfo.timeline;
				_runningInfo.runningTime += Time.deltaTime;
				// At most one key point fires per frame, so two key points with the same time fire
				// on consecutive frames.
				if (_runningInfo.keyIndex <= timeline.keyPoints.Length - 1) {
					var keyPoint = timeline.keyPoints [_runningInfo.keyIndex];
					if (!_runningInfo.playedKeyPoints [_runningInfo.keyIndex] && _runningInfo.runningTime >= keyPoint.time) {
						var animElems = timeline.keyPoints [_runningInfo.keyIndex].animElements;
						foreach (var animElem in animElems) {
							// These types take effect immediately; any other type string goes to
							// RunTweens.
							if (animElem.type == AnimType.ACTIVE || animElem.type == AnimType.ALPHA || animElem.type == AnimType.COLOR ||
							    animElem.type == AnimType.POSITION || animElem.type == AnimType.SCALE || animElem.type == AnimType.ROTATION ||
							    animElem.type == AnimType.PARTICLE || animElem.type == AnimType.ANIM_CLIP || animElem.type == AnimType.SOUND ||
							    animElem.type == AnimType.DELAY) {
								ApplyProperties (animElem);
							} else {
								RunTweens (animElem);
							}
						}
						_runningInfo.playedKeyPoints [_runningInfo.keyIndex] = true;
						_runningInfo.keyIndex++;
					}
				}

				if (timeline.duration <= 0) {
					_onUpdate.Invoke (1.0f);
				} else {
					// Progress is not clamped: a timeline lasting 1.8 s reports 0.5 at 0.9 s, and
					// can report slightly more than 1 on the final frame. A duration of zero or
					// less reports 1.
					_onUpdate.Invoke (_runningInfo.runningTime / timeline.duration);
				}
				// Completion needs both the full duration and every key point fired; runningTime
				// is then clamped to the duration and playback stops.
				if (runningInfo.runningTime >= timeline.duration && runningInfo.keyIndex >= timeline.keyPoints.Length) {
					_runningInfo.runningTime = timeline.duration;
					_runningInfo.isPlaying = false;
					_runningInfo.completed = true;
					_onComplete.Invoke (timeline.name);
				}
			}
		}

		[System.Serializable]
		public class CurveEntity{
			public string name;
			public AnimationCurve curve;
		}
		[System.Serializable]
		public class TimelineEntity{
			public string name; 
			public float duration;	//持续时间
			public AnimKeyPoint[] keyPoints;
		}
		[System.Serializable]
		public class AnimKeyPoint{
			public float time;	//开始时间
			public float duration;	//持续时间
			public AnimElement[] animElements;
		}
		[System.Serializable]
		public class AnimElement{
			public string name;
			public string type;
			public GameObject target;
			public AnimParam[] animParams;
		}
		[System.Serializable]
		public class AnimParam{
			public string name;
			public string valueExp;
			public string value;
			/// <summary>
			/// A value that does not parse gives 0 (or false for AsBool), with no error.
			/// </summary>
			public static float AsFloat(AnimParam param)
            {
                float.TryParse(param.value, out var result);
				return result;
			}
			public static int AsInt(AnimParam param)
            {
                int.TryParse(param.value, out var result);
                return result;
            }
			public static bool AsBool(AnimParam param)
            {
                bool.TryParse(param.value, out var result);
                return result;
            }
		}

		/// <summary>
		/// Case-sensitive lookup that returns the first parameter with this name, or null.
		/// </summary>
		AnimParam GetAnimParam(AnimElement animElem, string name){
			AnimParam ret = null;
			foreach (var elem in animElem.animParams) {
				if (elem.name == name) {
					ret = elem;
					break;
				}
			}
			return ret;
		}

		TimelineEntity GetTimeline(string name){
			TimelineEntity ret = null;
			foreach (var timeline in m_Timelines) {
				if (timeline.name == name) {
					ret = timeline;
					break;
				}
			}
			return ret;
		}

		/// <summary>
		/// An unknown name or a timeline with no key points returns silently and leaves any current
		/// playback running. Otherwise the previous running state is discarded and playback
		/// restarts from zero.
		/// </summary>
		public void Play(string animName){
			var timeline = GetTimeline (animName);
			if (timeline == null) {
				return;
			}
			if (timeline.keyPoints.Length < 1) {
				return;
			}
			_runningInfo = new RunningInfo ();
			_runningInfo.timeline = timeline;
			_runningInfo.runningTime = 0;
			_runningInfo.playedKeyPoints = new bool[timeline.keyPoints.Length];
			_runningInfo.keyIndex = 0;
			_runningInfo.isPlaying = true;
			_runningInfo.completed = false;
			// Running Update at once fires key points due at time 0 in this same call and adds
			// this frame's deltaTime, so onUpdate, and onComplete for an instant timeline, fire
			// before onBegin.
			this.Update ();
			_onBegin.Invoke (timeline.name);
		}
	}
}
