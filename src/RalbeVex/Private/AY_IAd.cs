using UnityEngine;
using RalbeVex.Public;

namespace RalbeVex.Private
{
    /// <summary>
    /// Apple's iAd attribution; only an iOS build has it, and no iAd SDK is part of this project.
    /// </summary>
    public class AY_IAd
    {
        public static void Init()
        {
            if (Application.platform != RuntimePlatform.IPhonePlayer) {
                return;
            }
            AY_DebugForAY.Log("gta", "AY_IAd Init: no iAd SDK");
        }
    }
}
