using System;
using System.Linq;
using System.IO;
using System.Diagnostics;
namespace VeldaVia.IO.Base
{
	public class CmdHelper
	{
		private static string cmdPath = Fh7uyS2Qsu4s6UwdLh.w2xPw6SeFOVOdvdtCD.psaWU6K38(140);

		/// <summary>
		/// Only one running process is tracked at a time, and it is shared across all callers.
		/// KillProcess acts on whichever one was started last.
		/// </summary>
		private static Process currentProcess;

		private static string processName;

		public static string RunCmd(string fileName, string arguments)
		{
			using (Process process = new Process())
			{
				process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
				process.StartInfo.UseShellExecute = false;
				process.StartInfo.CreateNoWindow = true;
				process.StartInfo.RedirectStandardOutput = true;
				process.StartInfo.RedirectStandardError = true;
				process.StartInfo.FileName = fileName;
				process.StartInfo.Arguments = arguments;
				currentProcess = process;
				process.Start();
				System.Threading.Tasks.Task<string> errorTask = process.StandardError.ReadToEndAsync();
				string text = process.StandardOutput.ReadToEnd();
				string text2 = errorTask.Result;
				process.WaitForExit();
				process.Close();
				currentProcess = null;
				// Standard output wins over standard error. Error text is returned only when the
				// output is blank, and an empty string when both are blank.
				if (!string.IsNullOrWhiteSpace(text))
				{
					return text;
				}
				if (!string.IsNullOrWhiteSpace(text2))
				{
					return text2;
				}
				return "";
			}
		}

		public static void KillProcess()
		{
			if (currentProcess != null)
			{
				// processName is set only by RunCmd(fileName, args, out). Every process with that
				// name is killed, and only then the process started here.
				if (!string.IsNullOrWhiteSpace(processName))
				{
					Process[] processesByName = Process.GetProcessesByName(processName);
					foreach (Process process in processesByName)
					{
						process.Kill();
					}
				}
				currentProcess.Kill();
				currentProcess = null;
			}
		}

		public static void RunCmd1(string cmd, out string output)
		{
			ProcessStartInfo processStartInfo = new ProcessStartInfo(cmdPath);
			processStartInfo.Arguments += cmd;
			processStartInfo.UseShellExecute = false;
			processStartInfo.RedirectStandardOutput = true;
			processStartInfo.RedirectStandardError = true;
			processStartInfo.CreateNoWindow = true;
			processStartInfo.RedirectStandardError = true;
			processStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
			Process process = Process.Start(processStartInfo);
			System.Text.StringBuilder result = new System.Text.StringBuilder();
			process.OutputDataReceived += delegate(object sender, DataReceivedEventArgs e)
			{
				if (e.Data != null)
				{
					// Null Data marks the end of the stream. Lines are joined without separators.
					result.Append(e.Data);
				}
			};
			process.BeginOutputReadLine();
			System.Threading.Tasks.Task<string> errorTask = process.StandardError.ReadToEndAsync();
			process.WaitForExit();
			// Error text is appended only when the exit code is nonzero.
			if (process.ExitCode != 0)
			{
				result.Append(errorTask.Result);
			}
			process.Close();
			output = result.ToString();
		}

		public static void RunCmd(string fileName, string args, out string output)
		{
			// The first and last characters are dropped, so fileName must be wrapped, for example
			// in quotes, and be at least two characters long. For "\"C:\\t\\a.exe\"" the result is
			// C:\t\a.exe and processName is a.
			string path = fileName.Substring(1, fileName.Length - 2);
			processName = System.IO.Path.GetFileNameWithoutExtension(path);
			RunCmd(string.Format(Fh7uyS2Qsu4s6UwdLh.w2xPw6SeFOVOdvdtCD.psaWU6K38(108), fileName, args), out output);
		}

		public static void RunCmd(string cmd, out string output)
		{
			// Trailing '&' characters are removed before the fixed suffix is appended.
			cmd = cmd.Trim().TrimEnd('&') + Fh7uyS2Qsu4s6UwdLh.w2xPw6SeFOVOdvdtCD.psaWU6K38(126);
			using (Process process = new Process())
			{
				process.StartInfo.FileName = cmdPath;
				process.StartInfo.UseShellExecute = false;
				process.StartInfo.RedirectStandardInput = true;
				process.StartInfo.RedirectStandardOutput = true;
				process.StartInfo.RedirectStandardError = true;
				process.StartInfo.CreateNoWindow = true;
				process.Start();
				currentProcess = process;
				// The command goes to the shell's standard input. ReadToEnd returns only once the
				// shell closes its output.
				process.StandardInput.WriteLine(cmd);
				process.StandardInput.AutoFlush = true;
				StreamReader standardOutput = process.StandardOutput;
				output = standardOutput.ReadToEnd();
				standardOutput.Close();
				process.WaitForExit();
				process.Close();
				currentProcess = null;
			}
		}
	}
}
