using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs the player as a player would start it, types the commands and returns what it printed.</summary>
public static class PlayerRun
{
	/// <summary>A new player's way onto the world map: the daily bonus and the Facebook promo closed.</summary>
	public const string ToTheMap = "wait 15;click DailyBonusCloseButton;wait 1;click ConnectToFacebookCanvas(Clone) Close;wait 1;";

	public static string NewDataFolder()
	{
		// A new folder per run keeps runs from sharing player data. The "N" format writes the GUID
		// as 32 hex digits with no dashes.
		string dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	/// <summary>A data folder of a returning player who has won every level before this one (no daily bonus or promo due),
	/// as that player's device and server account would hold it.</summary>
	public static string AtLevel(int level)
	{
		string data = NewDataFolder();
		string now = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ");
		// For level 10 this lists levels 1 to 9, each at 3000 points and 3 stars, with
		// CurrentLevel 9. For level 1 the list is empty.
		string levels = string.Join(",", Enumerable.Range(1, level - 1).Select(l => "\"" + l + "\":{\"Highscore\":3000,\"Stars\":3}"));
		File.WriteAllText(Path.Combine(data, "server.json"), "{\"Users\":[{\"UserId\":1001,\"Token\":\"t1\",\"DeviceId\":\"dev1\",\"CurrentLevel\":" + (level - 1)
			+ ",\"LifeTime\":\"" + now + "\",\"LastClaim\":\"" + now + "\",\"DailyBonusDay\":1,\"Levels\":{" + levels + "}}]}");
		File.WriteAllText(Path.Combine(data, "PlayerPrefs.json"), "{\"Ints\":{\"HaveGottenSeed\":1,\"ConnectToFacebookPromoHasShown\":1},\"Strings\":{\"MobileId\":\"dev1\",\"UserId\":\"1001\"}}");
		return data;
	}

	/// <summary>The screens printed, in order (the text after each "== scene ").</summary>
	public static string[] Screens(string output)
	{
		// Piece 0 is whatever was printed before the first screen, so it is dropped.
		return output.Split("== scene ")[1..];
	}

	public static string Run(string commands, string data = null)
	{
		var info = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Player.dll") + "\" --data \"" + (data ?? NewDataFolder()) + "\"")
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			RedirectStandardError = true,
			WorkingDirectory = AppContext.BaseDirectory,
		};
		using (var p = Process.Start(info))
		{
			// Standard error is drained while standard output is read to its end. Otherwise a full
			// error pipe could block the player and both sides would wait forever.
			var err = p.StandardError.ReadToEndAsync();
			// Each ";" becomes a line of input. The trailing "quit" ends the player, and closing
			// the input marks that nothing more is coming.
			p.StandardInput.Write(commands.Replace(";", "\n") + "\nquit\n");
			p.StandardInput.Close();
			string output = p.StandardOutput.ReadToEnd();
			// The player gets two minutes to exit before the test fails.
			Assert.True(p.WaitForExit(120000), "the player did not end");
			return output + err.Result;
		}
	}
}
