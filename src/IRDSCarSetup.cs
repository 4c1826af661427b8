/*
 * Holds car setup data: logo textures, a per-tire flag, a selection.
 */
using UnityEngine;

public class IRDSCarSetup : MonoBehaviour
{
 public Texture2D[] logos;
 public bool individualTireSettings;
 public int selection;
}
