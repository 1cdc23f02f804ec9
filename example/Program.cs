using System;
using System.Threading;
using UnityEngine;

/// <summary>
/// Starts the game and plays its frames in real time while it reads the player's taps, one a line,
/// and prints the screen after each; "wait 7" lets 7 seconds pass. PlayerPrefs are saved at the end
/// of the input, as Unity does on quit.
/// </summary>
public static class Program {
	public static void Main() {
		Player player = new Player(1);

		new Thread(() => {
			while (true) {
				lock (player)
					player.Frame();

				Thread.Sleep(20);
			}
		}) { IsBackground = true }.Start();

		lock (player)
			Console.WriteLine(player.Screen());

		for (string line; (line = Console.ReadLine()) != null;) {
			try {
				if (line.StartsWith("wait "))
					Thread.Sleep(TimeSpan.FromSeconds(double.Parse(line.Substring(5))));
				else
					lock (player)
						player.Tap(line);
			}
			catch (Exception e) {
				Console.WriteLine((e.InnerException ?? e).Message);
			}

			lock (player)
				Console.WriteLine(player.Screen());
		}

		PlayerPrefs.Save();
	}
}
