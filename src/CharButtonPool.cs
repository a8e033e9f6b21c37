/*
 * Adds nothing to P_ObjectPool; it only gives character buttons their own pool type.
 */
using UnityEngine;

public class CharButtonPool : P_ObjectPool {


}
