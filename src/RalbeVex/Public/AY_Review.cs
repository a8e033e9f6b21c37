using UnityEngine;
using RalbeVex.Private;
#if UNITY_IPHONE
using UnityEngine.iOS;
#endif

namespace RalbeVex.Public {
    public class AY_Review {

        public static void RequestReview(){

        }

    }

}
