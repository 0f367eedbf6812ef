/*
 * Network command prefixes, each ending in "@"; senders append fields separated by "@", as
 * BuildObj does with TryBuild.
 */
using UnityEngine;

public static class AllComands {
	public static string NewPlayer { get { return "NP@"; } }
	public static string ExitPlayer { get { return "EP@"; } }
	public static string FirstSync { get { return "FC@"; } }
	public static string PushButtons { get { return "PB@"; } }
	public static string SyncObject { get { return "SO@"; } }
	public static string NewBuild { get { return "NB@"; } }
    public static string TryBuild { get { return "TB@"; } }
}
