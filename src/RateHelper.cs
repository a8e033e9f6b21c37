/*
 * Decides when to ask for an app rating or a questionnaire after finishing a pack, and records
 * flags and analytics for both. A comma-separated pack list read from gameparams is parsed once
 * and cached in static fields. Test flags on the player can force a prompt once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using RalbeVex;
using RalbeVex.Public;
using SimpleJSON;
public class RateHelper
{
		private static List<int> _requireRatePacks = new List<int> ();
	
		private static List<int> requireRatePacks {
				get {
						// Parsed once per process; later changes to the parameter are not seen. An
						// entry that fails to parse is added as 0.
						if (!paramInited) {
								string ratePacks = AY_Data.GetString ("gameparams", "req_rate_packs", ParamsUtils.GetDefault<string> ("req_rate_packs"));
								string[] packs = ratePacks.Split (new char[]{ ',' }, StringSplitOptions.RemoveEmptyEntries);
								_requireRatePacks.Clear ();
								foreach (string pack in packs) {
										int mainLevel;
										int.TryParse (pack, out mainLevel);
										_requireRatePacks.Add (mainLevel);
								}
								paramInited = true;
						}
						return _requireRatePacks;
				}
		}
		
		private static bool paramInited = false;
		
		
	
		public static bool RequireShowQuestionnaire (int mainlevel)
		{
				int enableValue = AY_Data.GetInt ("appparams", "qu_enable", ParamsUtils.GetDefault<int> ("qu_enable"));
				// The enable check comes first, so even the test flag cannot show a disabled
				// questionnaire.
				if (enableValue < 1)
						return false;
				if (GameApp.player._qu_test) {
						GameApp.player._qu_test = false;
						return true;
				}
				if (!AY_Data.GetBool ("apprecorder", "QuCmpl", false))
						return requireRatePacks.IndexOf (mainlevel) > -1;
				return false;
				
		}
		
		public static void HandleQuestionnaireBegin ()
		{
				JSONNode json = new JSONClass ();
				json.Add ("event_name", new JSONData ("qu_begin"));
				json.Add ("v1", new JSONData (AY_GTA.TrackeventGetEventFrom ()));
				AY_GTA.TrackEvent (json);
		}

		public static void TrackQuestionCmpl(int quIdx,int selectedIdx){
				JSONNode json = new JSONClass ();
				json.Add ("event_name", new JSONData ("qu_item"));
				json.Add ("v1", new JSONData (AY_GTA.TrackeventGetEventFrom ()));
				// Indices are reported one-based, so question 0 is sent as 1.
				json.Add ("v2", new JSONData (quIdx+1));
				json.Add ("v3", new JSONData (selectedIdx+1));
				AY_GTA.TrackEvent (json);
		}
		
		
		public static  void TrackQuestionnaireCmpl (string fromBtnName, int cmplCount, int completed)
		{
				JSONNode json = new JSONClass ();
				json.Add ("event_name", new JSONData ("qu_complete"));
				json.Add ("v1", new JSONData (AY_GTA.TrackeventGetEventFrom ()));
				json.Add ("v2", new JSONData (completed));
				json.Add ("v3", new JSONData (fromBtnName));
				json.Add ("v4", new JSONData (cmplCount));
				AY_GTA.TrackEvent (json);
		}
		
		public static void HandleQuestionnaireCmpl()
		{
				int hintCount = AY_Data.GetInt ("appparams", "qu_reward", ParamsUtils.GetDefault<int> ("qu_reward"));
				HintMgr.IncreaseHint (hintCount, 3, hintCount + "_0", 0.017f);
				// Setting QuCmpl makes RequireShowQuestionnaire return false from then on.
				AY_Data.SetBool("apprecorder","QuCmpl",true);
		}
		
	
		public static bool RequireShowRate (int mainlevel)
		{
				// Checked first, so the test flag shows the prompt even after a rate or email
				// click.
				if (GameApp.player._rate_test) {
						GameApp.player._rate_test = false;
						return true;
				}

				if (AY_Data.GetBool ("apprecorder", "HaveClickRate", false) || AY_Data.GetBool ("apprecorder", "HaveClickEmailWithRate", false))
						return false;

				return requireRatePacks.IndexOf (mainlevel) > -1;
		}
		
		public static void HandleRateBtnClicked  (string fromBtnName)
		{

				AY_GTA.TrackeventRateClick (fromBtnName);
				// Stored before opening the store page, so later prompts are suppressed whatever
				// the user does there.
				AY_Data.SetBool ("apprecorder", "HaveClickRate", true);
				AY_RalbeVex.RateApp ();
		}
		
		public static void HandleEmailBtnClickedWithRate ()
		{
				AY_Data.SetBool ("apprecorder", "HaveClickEmailWithRate", true);
				AY_WebView.ShowSupport ();
		}
		
}
