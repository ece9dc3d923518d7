/*
 * Runs programs or cmd.exe commands in a hidden window and returns what they print to the console.
 * The direct-launch RunCmd returns standard output, or standard error if output is blank. RunCmd1
 * passes the command to cmd.exe as arguments. The stdin-based RunCmd writes the command into
 * cmd.exe. The static _currentProcess holds whichever run is in progress, so KillProcess can end
 * it from another thread. The quoted-path overload also records an executable name so KillProcess
 * can kill processes started under that name.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace VeldaVia.IO.Base
{
    /// <summary>
    /// 将命令提示符命令和批处理文件命令提交给操作系统的类。
    /// </summary>
    public class CmdHelper
    {
        /// <summary>
        /// 调用Cmd进程。
        /// </summary>
        private static string CmdPath = @"C:\WINDOWS\system32\cmd.exe";

        /// <summary>
        /// 当前的进程。
        /// </summary>
        private static Process _currentProcess = null;

        /// <summary>
        /// 停止进程时，若文件名可指定的情况下。
        /// </summary>
        private static string _exeFileName = null;
        
        /// <summary>
        /// 启动一个命令行进程。
        /// </summary>
        /// <param name="fileName">所要运行的文件的具体路径。</param>
        /// <param name="arguments">启动进程的参数。</param>
        /// <returns>命令行文本内容。</returns>
        public static string RunCmd(string fileName, string arguments)
        {
            using (System.Diagnostics.Process writeoutput = new System.Diagnostics.Process())
            {
                writeoutput.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                writeoutput.StartInfo.UseShellExecute = false;
                writeoutput.StartInfo.CreateNoWindow = true;
                writeoutput.StartInfo.RedirectStandardOutput = true;
                writeoutput.StartInfo.RedirectStandardError = true;

                //调用文件
                writeoutput.StartInfo.FileName = fileName;
                //引入文件的参数
                writeoutput.StartInfo.Arguments = arguments;
                // Stored before Start so KillProcess can reach this process while the reads below
                // block.
                _currentProcess = writeoutput;
                //启动线程
                writeoutput.Start();
                //从输出流取得命令执行结果
                System.Threading.Tasks.Task<string> errTask = writeoutput.StandardError.ReadToEndAsync();
                string str = writeoutput.StandardOutput.ReadToEnd();
                string stre = errTask.Result;
                writeoutput.WaitForExit();
                writeoutput.Close();

                _currentProcess = null;

                // Whitespace-only output counts as empty: stdout of "  \r\n" with stderr "denied"
                // returns "denied".
                if (!string.IsNullOrWhiteSpace(str))
                {
                    return str;
                }
                else if (!string.IsNullOrWhiteSpace(stre))
                {
                    return stre;
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// 终止cmd的窗体程序。
        /// </summary>
        public static void KillProcess()
        {
            // Does nothing unless a RunCmd call is currently running.
            if (_currentProcess != null)
            {
                //删除通过cmd命令打开的窗体程序
                if (!string.IsNullOrWhiteSpace(_exeFileName))
                {
                    // GetProcessesByName expects a name without extension, which is why the
                    // quoted-path overload strips it.
                    Process[] pro = Process.GetProcessesByName(_exeFileName);
                    foreach (var item in pro)
                    {
                        item.Kill();
                    }
                }

                //删除cmd命令窗口
                _currentProcess.Kill();
                _currentProcess = null;
            }
        }

        /// <summary>
        /// 执行指定的命令行命令
        /// </summary>
        /// <param name="cmd">执行的命令行语句</param>
        /// <param name="output">执行后所得到的控制台输出</param>
        public static void RunCmd1(string cmd, out string output)
        {
            Process p;
            ProcessStartInfo info = new ProcessStartInfo(CmdPath);
            info.Arguments += cmd;
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            info.CreateNoWindow = true;
            info.RedirectStandardError = true;
            info.WindowStyle = ProcessWindowStyle.Hidden;
            p = Process.Start(info);
            StringBuilder result = new StringBuilder();
            // Each line is appended without a line break, so lines "a" and "b" become "ab"; a null
            // Data marks the end of the stream.
            p.OutputDataReceived += delegate(object sender, DataReceivedEventArgs e)
            {
                if (e.Data != null)
                {
                    result.Append(e.Data);
                }
            };
            p.BeginOutputReadLine();
            System.Threading.Tasks.Task<string> errTask = p.StandardError.ReadToEndAsync();
            p.WaitForExit();
            // Standard error is added to the result only when the process exits with a non-zero
            // code.
            if (p.ExitCode != 0)
            {
                result.Append(errTask.Result);
            }
            p.Close();
            output = result.ToString();
        }

        /// <summary>
        /// 执行指定的DOS命令行命令
        /// </summary>
        /// <param name="fileName">可执行程序的全路径</param>
        /// <param name="args">可执行程序的输入参数</param>
        /// <param name="output">控制台输出结果</param>
        public static void RunCmd(string fileName, string args, out string output)
        {
            // Treats fileName as wrapped in quotes: "\"C:\\tools\\app.exe\"" yields
            // C:\tools\app.exe and _exeFileName "app". An input shorter than two characters makes
            // Substring throw ArgumentOutOfRangeException.
            string s = fileName.Substring(1, fileName.Length - 2);
            _exeFileName = Path.GetFileNameWithoutExtension(s);
            // The still-quoted path and the arguments go to the stdin-based overload as one
            // command line.
            RunCmd(string.Format("{0} {1}", fileName, args), out output);
        }

        /// <summary>
        /// 执行指定的命令行命令
        /// </summary>
        /// <param name="cmd">执行的命令行语句</param>
        /// <param name="output">执行后所得到的控制台输出</param>
        public static void RunCmd(string cmd, out string output)
        {
            // Trailing ampersands are removed before "&exit" is added: "dir &&" becomes
            // "dir&exit". That makes cmd.exe quit after the command, so the read below reaches end
            // of stream.
            cmd = cmd.Trim().TrimEnd('&') + "&exit";
            using (Process p = new Process())
            {
                p.StartInfo.FileName = CmdPath;
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.RedirectStandardInput = true;
                p.StartInfo.RedirectStandardOutput = true;
                p.StartInfo.RedirectStandardError = true;
                p.StartInfo.CreateNoWindow = true;

                p.Start();
                _currentProcess = p;

                p.StandardInput.WriteLine(cmd);
                p.StandardInput.AutoFlush = true;

                StreamReader reader = p.StandardOutput;
                // Blocks until cmd.exe closes its output, which happens once the appended exit has
                // run.
                output = reader.ReadToEnd();
                reader.Close();

                p.WaitForExit();
                p.Close();
                _currentProcess = null;
            }
        }
    }
}
