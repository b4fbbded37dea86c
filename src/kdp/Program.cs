/*
 * Counts how many {{JPN and {{ENG line pairs in .text.utf8 files differ, first in each immediate
 * subdirectory of the working directory and then in the directory itself. Main reads the
 * arguments, getCount handles one directory, and countLines reads one file, adding to running
 * totals passed by ref and printing that file's counts. The static ucflag is set before any scan
 * and makes countLines also print pairs whose two lines are identical.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;

namespace kdp
{
	class Program
	{
		/// <summary>
		/// Set to 1 by the -uc argument and checked for each pair in countLines.
		/// </summary>
		static int ucflag = 0;

		/// <summary>
		/// Two references to the same array, including both null, count as equal; a single null or
		/// a length mismatch counts as unequal.
		/// </summary>
		static bool ArraysEqual<T>(T[] a1, T[] a2)
		{
			if (ReferenceEquals(a1, a2)){
				return true;
			}
			if (a1 == null || a2 == null){
				return false;
			}
			if (a1.Length != a2.Length){
				return false;
			}
			var comparer = EqualityComparer<T>.Default;
			for (int i = 0; i < a1.Length; i++){
				if (!comparer.Equals(a1[i], a2[i])){
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// changed and total accumulate across calls, while c and t count only this file.
		/// </summary>
		static void countLines(string fileName, ref int changed, ref int total)
		{
			int c = 0;
			int t = 0;
			String line = "";
			String line2 = "";
			String uniline = "";
			String pattern = "";
			// Strips a tag prefix such as "{{JPN|a|", so "{{JPN|a|text" and "{{ENG|a|text" both
			// reduce to "text" and compare equal.
			String pattern2 = "{{\\w*\\|\\w*\\|";
			Regex unirgx = new Regex(pattern2);
			Encoding encUTF8 = Encoding.GetEncoding("utf-8");
			StreamReader sr = new StreamReader(fileName);

			// Remove extraneous {{ }} white text
			while (sr.Peek() >= 0){
				pattern = "{{JPN";
				line = sr.ReadLine();
				Match m = Regex.Match(line, pattern, RegexOptions.IgnoreCase);
				// The line after a match is read exactly once; if it lacks {{ENG, it is consumed
				// and not rechecked as a JPN line.
				if (m.Success){
					line = unirgx.Replace(line, "");
					pattern = "{{ENG";
					// Check if ENG line even exists
					if (sr.Peek() < 0){ return; }
					line2 = sr.ReadLine();
					// Keeps the unstripped ENG line for the -uc output.
					uniline = line2;
					m = Regex.Match(line2, pattern, RegexOptions.IgnoreCase);
					if (m.Success){
						line2 = unirgx.Replace(line2, "");
						byte[] line_b = encUTF8.GetBytes(line);
						byte[] line2_b = encUTF8.GetBytes(line2);

						total++;
						t++;

						if (!ArraysEqual<byte>(line_b, line2_b)){
							changed++;
							c++;
						} else if (ucflag == 1){
							Console.WriteLine(uniline);
						}
					}
				}
			}
			
			Console.WriteLine(fileName);
			Console.WriteLine(c + " / " + t);

		}

		/// <summary>
		/// Reads only files directly in path. On an exception, totalFiles is not increased for this
		/// directory, but counts already added through ref remain.
		/// </summary>
		static void getCount(string path, ref int changed, ref int total, ref int totalFiles)
		{
			try{
				//Obtain all .text.utf8 files
				string[] file_entries = Directory.GetFiles(path, "*.text.utf8");
				//Go through each file, obtain total and changed numbers
				foreach (string fileName in file_entries){
					countLines(fileName, ref changed, ref total);	
				}
				//Add to total files
				totalFiles += file_entries.Length;

			}catch{
				Console.WriteLine("Error occurred.");
			}
		}

		
		static void Main(string[] args)
		{
			// help returns before any scan, even when -uc is also given.
			foreach (string a in args){
				if (a == "help"){
					Console.WriteLine("This program accesses all the script files in the current and level 1 ");
					Console.WriteLine("subdirectories and counts the number of changed lines based on ");
					Console.WriteLine("Quilltan's .text.utf8 structures as of 14JUN2011. If you wish to output ");
					Console.WriteLine("the unchanged lines, add the following argument parameter: -uc");
					Console.WriteLine("はい");
					return;
				}
				if (a == "-uc"){
					ucflag = 1;
				}
			}
			
			// Get current directory
			string startingDir = Environment.CurrentDirectory;

			int changes = 0;
			int total   = 0;
			int totalFiles = 0;

			try{
				/* First go through the subdirectories */
				//First get the directories in the current directory
				string[] dir_entries = Directory.GetDirectories(startingDir);
				//Go through each directory, obtain total and changed numbers
				foreach(string dirName in dir_entries){
					getCount(dirName, ref changes, ref total, ref totalFiles);					
				}

				/* Now go through the current directory */
				string[] file_entries = Directory.GetFiles(startingDir, "*.text.utf8");
				foreach (string fileName in file_entries){
					countLines(fileName, ref changes, ref total);	
				}
				totalFiles += file_entries.Length;

				// Add on final data for percentages and stuff
				double percent = Convert.ToDouble(changes)/Convert.ToDouble(total)*100;
				Console.WriteLine("Total number of files: " + totalFiles);
				Console.WriteLine(changes + "/" + total + "  (" +percent.ToString("N2") + "%)");

			}catch{
				Console.WriteLine("Error occurred.");
			}
		}
	}
}
