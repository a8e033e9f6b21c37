/*
 * Declares an empty Unity component that holds no state and adds no behaviour.
 */
using UnityEngine;

using RalbeVex.Public;

public class AppDebug : MonoBehaviour {
  
}
