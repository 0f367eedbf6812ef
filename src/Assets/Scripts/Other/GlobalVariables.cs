/*
 * Static settings and state read by many scripts; MyNetNum starts at -2 and the host sets it to
 * -1, while AutoSetBuilds switches beam snapping and paste checks.
 */
using UnityEngine;

public static class GlobalVars {
    public static int WorldSeed = 0;
    public static string Language;
	public static AllGOcs MyNetGO;
	public static int MyNetNum = -2;
    public static bool Pause = false;
    public static bool Inventory = false;
    public static float SensitivityY = 3f;
    public static float SensitivityX = 3f;
    public static bool AutoSetBuilds = true;
	public static int MyChunkNum = -1;

}
