/*
 * Tests run the built program as a separate process against sample files and check only its
 * printed output. Run writes the files into a throwaway folder, starts kdp.dll there with at most
 * one argument, reads everything printed, then deletes the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace kdp.Tests
{
	public class ProgramTests
	{
		/// <summary>
		/// Id 1 changes its text and id 2 keeps it, so each file reports 1 / 2.
		/// </summary>
		const string Pairs = "{{JPN|1|こんにちは}}\n{{ENG|1|Hello}}\n{{JPN|2|OK}}\n{{ENG|2|OK}}\n";

		// Runs the built kdp.dll in its own process, in a fresh folder holding the given files
		static string Run(string arg, params (string path, string text)[] files)
		{
			string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			foreach (var f in files){
				string full = Path.Combine(dir, f.path);
				Directory.CreateDirectory(Path.GetDirectoryName(full));
				File.WriteAllText(full, f.text);
			}
			// The temp folder is the working directory, so the program sees only the files written
			// here.
			var psi = new ProcessStartInfo("dotnet"){ WorkingDirectory = dir, RedirectStandardOutput = true };
			psi.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "kdp.dll"));
			if (arg != null){
				psi.ArgumentList.Add(arg);
			}
			using (Process p = Process.Start(psi)){
				// Reading all output before WaitForExit keeps a full pipe from blocking the child.
				string output = p.StandardOutput.ReadToEnd();
				p.WaitForExit();
				Directory.Delete(dir, true);
				return output;
			}
		}

		[Fact]
		public void CountsFilesInFolderAndFirstLevelSubfolders()
		{
			// Only a and b are counted, giving 2 changed of 4 pairs, or 50.00%.
			string output = Run(null, ("a.text.utf8", Pairs), ("sub/b.text.utf8", Pairs), ("sub/deep/c.text.utf8", Pairs), ("d.txt", Pairs));
			Assert.Contains("a.text.utf8\n1 / 2\n", output);
			Assert.Contains("b.text.utf8\n1 / 2\n", output);
			Assert.DoesNotContain("c.text.utf8", output);
			Assert.Contains("Total number of files: 2\n2/4  (50.00%)\n", output);
		}

		[Fact]
		public void UcPrintsUnchangedEngLines()
		{
			string output = Run("-uc", ("a.text.utf8", Pairs));
			Assert.Contains("{{ENG|2|OK}}", output);
			Assert.DoesNotContain("Hello", output);
		}

		[Fact]
		public void HelpPrintsUsageAndCountsNothing()
		{
			string output = Run("help", ("a.text.utf8", Pairs));
			Assert.Contains("-uc", output);
			Assert.DoesNotContain("Total number of files", output);
		}

		[Fact]
		public void PairsOnlyJpnWithNextEngLineAndComparesTextAfterPrefix()
		{
			// not counted: JPN without ENG after it; counted unchanged: lower-case tags, and another id with the same text
			string text = "{{JPN|1|a}}\nnot a translation\n{{jpn|2|b}}\n{{eng|2|b}}\n{{JPN|3|same}}\n{{ENG|99|same}}\n";
			Assert.Contains("0 / 2\n", Run(null, ("a.text.utf8", text)));
		}
	}
}
