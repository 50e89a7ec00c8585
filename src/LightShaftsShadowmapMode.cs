/*
 * Two modes, Dynamic and Static, for a light-shafts shadowmap setting.
 */
using UnityEngine;

public enum LightShaftsShadowmapMode
{
	Dynamic,
	Static
}
