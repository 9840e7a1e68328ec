using System;
using System.Diagnostics;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs the player as a player would start it, types the commands and returns what it printed.</summary>
public static class PlayerRun
{
	public static string NewDataFolder()
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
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
			var err = p.StandardError.ReadToEndAsync();
			p.StandardInput.Write(commands.Replace(";", "\n") + "\nquit\n");
			p.StandardInput.Close();
			string output = p.StandardOutput.ReadToEnd();
			Assert.True(p.WaitForExit(120000), "the player did not end");
			return output + err.Result;
		}
	}
}
