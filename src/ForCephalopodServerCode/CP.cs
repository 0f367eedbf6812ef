/*
 * Stores launch parameters and, when Start is called, uses them to start a server or connect to
 * one.
 */
using UnityEngine;

public static class CP
{
	//параметры для фазы запуска
	public static bool Comercial = false, SetParametres = false; static public string ip = string.Empty; 
	static public int port = -1;

	public static void Start () 
	{
		// Runs only if SetParametres is true and port is not -1: an empty ip starts a server,
		// otherwise it connects to ip.
		if(SetParametres)if(port != -1)if(string.IsNullOrEmpty(ip))Net.StartServSTF(port, Comercial); else Net.Connect(ip, port);
	}
}
