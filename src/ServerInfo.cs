/*
 * Holds the default server host and port, and labels a given host and port pair with an
 * environment name.
 */
using System;
using UnityEngine;

public class ServerInfo : MonoBehaviour
{
    public static string hostName = "203.0.113.10"; 						//real
    public static int port = 11011;

	public static string GetServerName(string hostName, int port)
	{
		// The host check runs before any port range is tested; a pair that matches nothing gets an
		// empty string.
		if (hostName.Equals("203.0.113.10")) return "Real";
        if (port >= 11999 && port <= 12000) return "Alpha";
        if (port >= 11500 && port <= 11502) return "Beta";
		if (port >= 11700 && port <= 11702 || port >= 11710 && port <= 11712 || port >= 11720 && port <= 11722) return "Theta";
		if (port == 11200) return "Dev";
		if (port == 11005) return "Gom";
		if (port == 11105) return "Gom2";
		if (port == 11100) return "SCM";
		return string.Empty;
	}
}
