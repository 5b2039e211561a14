// The start: points the game at a server, loads the first scene, then runs frames on typed commands.
//   dotnet run --project player -- --server 127.0.0.1:11011 [--web 127.0.0.1:11080] [--data DIR]
using System;
using UnityEngine;

namespace Player
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			// The game is pointed at this machine (the stand-in server), never at the address it names
			ServerInfo.hostName = "127.0.0.1";
			string web = "127.0.0.1:11080";
			for (int i = 0; i < args.Length; i += 2)
			{
				string value = i + 1 < args.Length ? args[i + 1] : null;
				int colon = value == null ? -1 : value.LastIndexOf(':');
				if (args[i] == "--server" && colon > 0)
				{
					// The setting the game reads its server from (Session.Start)
					ServerInfo.hostName = value.Substring(0, colon);
					ServerInfo.port = int.Parse(value.Substring(colon + 1));
				}
				else if (args[i] == "--web" && colon > 0)
					web = value;
				else if (args[i] == "--data" && value != null)
				{
					Application.persistentDataPath = value;
					Application.temporaryCachePath = System.IO.Path.Combine(value, "cache");
				}
				else
				{
					Console.Error.WriteLine("usage: Player [--server HOST:PORT] [--web HOST:PORT] [--data DIR]");
					return 2;
				}
			}
			// The settings the game reads its file server (the asset patch) and its log collector from
			PatchManager.patchURL = "http://" + web + "/patch/";
			Toast.LogNCrash.Implementation.LogNCrashSettings.SetterUri = "http://" + web;

			Scenes.Register();
			Engine.LoadScene(Scenes.First);
			bool prompt = !Console.IsInputRedirected;
			if (prompt)
				Console.WriteLine(Commands.Help);
			while (!Engine.hasQuit)
			{
				if (prompt)
					Console.Write("> ");
				string line = Console.ReadLine();
				if (line == null || !Commands.Run(line, Console.Out))
					break;
			}
			Engine.Shutdown();
			return 0;
		}
	}
}
