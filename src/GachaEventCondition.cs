/*
 * Serializable class holding one inspector-editable unsigned field, reachedScroe.
 */
using System;
using UnityEngine;

[Serializable]
public class GachaEventCondition {
  [SerializeField]
  protected uint reachedScroe;
}
