/*
 * Holds build information and each store's build output location in a ScriptableObject read
 * through a lazily loaded singleton. Instance loads the asset named RalbeVexSettings from
 * Resources. If none is found it creates a blank in-memory instance, so callers always get an
 * object. The static getters read build time, commit and platform from that instance. The
 * OutputPath and OutputName properties split each store's location into its folder and final
 * segment.
 */
using System;
using UnityEngine;


namespace RalbeVex.Private
{
	public class RalbeVexSettings : ScriptableObject
	{
		const string RalbeVexSettingsAssetName 		= "RalbeVexSettings";
		const string RalbeVexSettingsPath 			= "RalbeVex/Resources";
		const string RalbeVexSettingsAssetExtension = ".asset";

		private static RalbeVexSettings instance;

		[SerializeField]
		public string  buildTime;

		[SerializeField]
		public string buildCommit;

		[SerializeField]
		public int buildPlatform;

		[SerializeField]
		public string[]	scenes = new string[0];
		
		[SerializeField]
		public string iosLocationPath = string.Empty;
		
		[SerializeField]
		public string googleLocationPath = string.Empty;
		
		[SerializeField]
		public string amazonLocationPath = string.Empty;
		
		[SerializeField]
		public string facebookLocationPath = string.Empty;
		
		[SerializeField]
		public bool openFolderAfterBuild = true;

		[SerializeField]
		public int scenesCount;
		
		/// <summary>
		/// Splits on either slash kind and cuts off the last segment plus its separator.
		/// "Builds/ios/Game" gives "Builds/ios", "Builds/" gives "Builds", and a location with no
		/// separator gives empty.
		/// </summary>
		public string iosOutputPath
		{
			get
			{
				if (!string.IsNullOrEmpty(iosLocationPath))
				{
					string[] pathSplit = iosLocationPath.Split(new char[] { '/', '\\' });

					if (pathSplit.Length > 1)
					{
						string endName 	= pathSplit[pathSplit.Length - 1];
						
						return iosLocationPath.Substring(0, iosLocationPath.Length - endName.Length - 1);
					}
				}
					
				return string.Empty;
			}
		}
		
		/// <summary>
		/// Returns the last segment of the location. "Builds/ios/Game" gives "Game", a location
		/// with no separator comes back whole, and one ending in a slash gives empty.
		/// </summary>
		public string iosOutputName
		{
			get
			{
				if (!string.IsNullOrEmpty(iosLocationPath))
				{
					string[] pathSplit = iosLocationPath.Split(new char[] { '/', '\\' });

					if (pathSplit.Length > 0)
					{
						return pathSplit[pathSplit.Length - 1];
					}
				}

				return string.Empty;
			}
		}
		
		/// <summary>
		/// Same folder rule as iosOutputPath, applied to googleLocationPath.
		/// </summary>
		public string googleOutputPath
		{
			get
			{
				if (!string.IsNullOrEmpty(googleLocationPath))
				{
					string[] pathSplit = googleLocationPath.Split(new char[] { '/', '\\' });
					
					if (pathSplit.Length > 1)
					{
						string endName 	= pathSplit[pathSplit.Length - 1];
						
						return googleLocationPath.Substring(0, googleLocationPath.Length - endName.Length - 1);
					}
				}
				
				return string.Empty;
			}
		}

		/// <summary>
		/// Same last-segment rule as iosOutputName.
		/// </summary>
		public string googleOutputName
		{
			get
			{
				if (!string.IsNullOrEmpty(googleLocationPath))
				{
					string[] pathSplit = googleLocationPath.Split(new char[] { '/', '\\' });

					if (pathSplit.Length > 0)
					{
						return pathSplit[pathSplit.Length - 1];
					}
				}

				return string.Empty;
			}
		}
		
		/// <summary>
		/// Same folder rule as iosOutputPath, applied to amazonLocationPath.
		/// </summary>
		public string amazonOutputPath
		{
			get
			{
				if (!string.IsNullOrEmpty(amazonLocationPath))
				{
					string[] pathSplit = amazonLocationPath.Split(new char[] { '/', '\\' });
					
					if (pathSplit.Length > 1)
					{
						string endName 	= pathSplit[pathSplit.Length - 1];
						
						return amazonLocationPath.Substring(0, amazonLocationPath.Length - endName.Length - 1);
					}
				}
				
				return string.Empty;
			}
		}
		
		public string amazonOutputName
		{
			get
			{
				if (!string.IsNullOrEmpty(amazonLocationPath))
				{
					string[] pathSplit = amazonLocationPath.Split(new char[] { '/', '\\' });

					if (pathSplit.Length > 0)
					{
						return pathSplit[pathSplit.Length - 1];
					}
				}

				return string.Empty;
			}
		}
		
		/// <summary>
		/// Same folder rule as iosOutputPath, applied to facebookLocationPath.
		/// </summary>
		public string facebookOutputPath
		{
			get
			{
				if (!string.IsNullOrEmpty(facebookLocationPath))
				{
					string[] pathSplit = facebookLocationPath.Split(new char[] { '/', '\\' });
					
					if (pathSplit.Length > 1)
					{
						string endName 	= pathSplit[pathSplit.Length - 1];
						
						return facebookLocationPath.Substring(0, facebookLocationPath.Length - endName.Length - 1);
					}
				}
				
				return string.Empty;
			}
		}
		
		public string facebookOutputName
		{
			get
			{
				if (!string.IsNullOrEmpty(facebookLocationPath))
				{
					string[] pathSplit = facebookLocationPath.Split(new char[] { '/', '\\' });

					if (pathSplit.Length > 0)
					{
						return pathSplit[pathSplit.Length - 1];
					}
				}
				
				return string.Empty;
			}
		}

		public static RalbeVexSettings Instance
		{
			get
			{
				// Unity's == treats a destroyed object as null, so a destroyed instance is loaded
				// again here.
				if (instance == null)
				{
					instance = Resources.Load(RalbeVexSettingsAssetName) as RalbeVexSettings;

					if (instance == null)
					{
						// This fallback lives in memory only and is not saved as an asset, so each
						// getter returns its field defaults.
						instance = CreateInstance<RalbeVexSettings>();
					}
				}

				return instance;
			}
		}

		/// <summary>
		/// Each static getter goes through Instance, so the first call loads the asset.
		/// </summary>
		public static string GetBuildTime()
		{
			return Instance.buildTime;
		}

		public static string GetBuildCommit()
		{
			return Instance.buildCommit;
		}

		public static int GetTargetType()
		{
			return Instance.buildPlatform;
		}

		public void DirtyEditor()
		{
		}
	}
}
