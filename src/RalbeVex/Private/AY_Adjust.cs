/*
 * Connects the app to the Adjust SDK. Init starts it only when the app config holds a token.
 * Attribution results are copied into AY_GTA. TrackEventExtensionAdjust forwards a few analytics
 * events as Adjust events, whose tokens also come from AY_Data.
 */
using UnityEngine;
using System;
using SimpleJSON;
using com.adjust.sdk;
using RalbeVex.Public;

namespace RalbeVex.Private
{
	public class AY_Adjust
	{
		/// <summary>
		/// Set only after Adjust has started; while false, TrackEventExtensionAdjust sends nothing.
		/// </summary>
		private static bool    initialized = false;

		public static void Init()
		{
			string adjustAppToken = AY_Data.GetString("appcfg", "adj_id", string.Empty);
			if ( string.IsNullOrEmpty(adjustAppToken) == true ) return;

			new GameObject("Adjust", typeof(Adjust));
			
			AdjustConfig adjConfig = new AdjustConfig(adjustAppToken, AdjustEnvironment.Production);
			
			adjConfig.setLogLevel(AdjustLogLevel.Info);
			adjConfig.setAttributionChangedDelegate(responseDelegate, "Adjust");
            Adjust.start(adjConfig);

			initialized = true;
		}

		private static void responseDelegate(AdjustAttribution responseData)
		{
			JSONNode attri = JSONNode.Parse("{}");
			attri["fa"] = responseData.network;
			attri["fc"] = responseData.campaign;
			attri["fp"] = responseData.adgroup;
			attri["fr"] = responseData.creative;
			AY_GTA.SetInfo(attri, false);

			// Nulls become empty text so the joined form keeps its three slots; tracker "Organic",
			// no campaign and adgroup "g1" give "Organic||g1".
			string trackeventbuf = 
				string.Format("{0}|{1}|{2}", 
				              (responseData.trackerName == null) ? string.Empty:responseData.trackerName, 
				              (responseData.campaign == null) ? string.Empty:responseData.campaign,
				              (responseData.adgroup == null) ? string.Empty:responseData.adgroup);
			AY_GTA.TrackeventAdjust(trackeventbuf, 
			                        responseData.adid,
			                        string.Format("{0}|{1}", responseData.network, responseData.creative),
			                        responseData.adgroup,
			                        responseData.campaign,
			                        responseData.clickLabel,
			                        responseData.trackerName,
			                        responseData.trackerToken);
		}

		public static void TrackEventExtensionAdjust(JSONNode eventJson)
		{
			if ( initialized == false ) return ;
			if ( eventJson["event_name"].Value == "iap_end" && eventJson["v1"].AsInt == 1)
			{
				string adjTrackID = AY_Data.GetString("appcfg", "adj_iap", string.Empty);
				if ( string.IsNullOrEmpty(adjTrackID) == false )
				{
					AdjustEvent adjustEvent = new AdjustEvent(adjTrackID);
					adjustEvent.setRevenue(Convert.ToDouble(eventJson["v3"].Value, System.Globalization.CultureInfo.InvariantCulture), "USD");
					Adjust.trackEvent(adjustEvent);
				}
			}
			else if ( eventJson["event_name"].Value == "engaged_ld0" )
			{
				// The engagement events take their tokens from appparams; a missing or empty token
				// means the event is not sent.
				string adjTrackID = AY_Data.GetString("appparams", "enld0", string.Empty);
				if ( string.IsNullOrEmpty(adjTrackID) == false )
				{
					AdjustEvent adjustEvent = new AdjustEvent(adjTrackID);
					Adjust.trackEvent(adjustEvent);
				}
			}
			else if ( eventJson["event_name"].Value == "engaged_th24" )
			{
				string adjTrackID = AY_Data.GetString("appparams", "enth24", string.Empty);
				if ( string.IsNullOrEmpty(adjTrackID) == false )
				{
					AdjustEvent adjustEvent = new AdjustEvent(adjTrackID);
					Adjust.trackEvent(adjustEvent);
				}
			}
		}
	}
}
