// Runs the start (example/) as the player does: a new process of the program, typed commands on
// its standard input, what it prints read back. The stub server runs in the test process; each
// run gets its own data folder unless it continues an earlier one.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Program.Tests {

	public sealed class GameProcess {
		static Server.StubServer server;
		static readonly string Root = FindRoot();

		public readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		public readonly Dictionary<string, string> Settings = new Dictionary<string, string>();

		public GameProcess () {
			if (server == null) server = Server.StubServer.Start(0, Path.Combine(Root, "data"));
			Settings["SPREADSHEET_SERVICE_URL"] = server.BaseAddress + "/exec";
			Settings["HOUSE_ADS_URL"] = server.BaseAddress;
		}

		/// <summary>The stub server's spreadsheet web service.</summary>
		public static string ServiceUrl { get { return server.BaseAddress + "/exec"; } }

		/// <summary>Runs the program with these commands, one a line; returns what it printed.</summary>
		public string Run (params string[] commands) {
			ProcessStartInfo start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet",
				Path.Combine(AppContext.BaseDirectory, "Example.dll"));
			start.RedirectStandardInput = start.RedirectStandardOutput = start.RedirectStandardError = true;
			start.Environment["ENGINE_DATA_PATH"] = DataPath;
			foreach (KeyValuePair<string, string> setting in Settings) start.Environment[setting.Key] = setting.Value;
			using (Process process = Process.Start(start)) {
				System.Threading.Tasks.Task<string> errors = process.StandardError.ReadToEndAsync();
				System.Threading.Tasks.Task<string> output = process.StandardOutput.ReadToEndAsync();
				foreach (string command in commands) process.StandardInput.WriteLine(command);
				process.StandardInput.Close();
				Assert.True(process.WaitForExit(300000), "the program did not end");
				return output.Result + errors.Result;
			}
		}

		/// <summary>The player's save file, as BaseDataManager wrote it.</summary>
		public string SaveFile { get { return File.ReadAllText(Path.Combine(DataPath, "SaveData.cjc")); } }

		/// <summary>A whole-number field of the save file.</summary>
		public int Saved (string field) {
			return int.Parse(System.Text.RegularExpressions.Regex.Match(SaveFile, "<" + field + ">(-?\\d+)</" + field + ">").Groups[1].Value);
		}

		static string FindRoot ([System.Runtime.CompilerServices.CallerFilePath] string here = "") {
			return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(here), "..", ".."));
		}
	}
}
