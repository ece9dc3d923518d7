using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using GalaSoft.MvvmLight;
using Telerik.Windows.Controls;
using Newtonsoft.Json;
using System.Windows;
using VeldaVia.IO.Format;
using System.Windows.Controls.Primitives;
using System.Threading;
using NetTopologySuite.Features;
using System.Collections;
using NetTopologySuite.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Web.UI;
using System.Web;
using VeldaVia.Client.Common;
using System.Drawing;
using VeldaVia.IO;
using System.Windows.Threading;
using ZXing.QrCode.Internal;
using ZXing.Common;
using NetTopologySuite.Simplify;
using System.Net;
using System.IO;
using System.Security.Cryptography;
using NetTopologySuite.Geometries;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using System.Net.NetworkInformation;
using ZXing;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace VeldaVia.Client.Common
{
	public partial class ClientCommon
	{
		/// <summary>
		/// Win32 window functions used by HandleRunningInstance to restore a minimised main window
		/// and raise it above the others.
		/// </summary>
		[DllImport("User32.dll", EntryPoint = "ShowWindowAsync")]
		private static extern bool ShowWindowAsync(IntPtr hWnd, int cmdShow);

		[DllImport("User32.dll", EntryPoint = "SetForegroundWindow")]
		private static extern bool SetForegroundWindow(IntPtr hWnd);

		[DllImport("User32.dll", EntryPoint = "IsIconic")]
		private static extern bool IsIconic(IntPtr hWnd);

		[DllImport("wininet.dll", EntryPoint = "InternetGetConnectedState")]
		private static extern bool InternetGetConnectedState(int Description, int ReservedValue);

		/// <summary>
		/// One container shared by every WebClientEx created in this class, so cookies returned by
		/// one service call go out with later calls, whichever method or thread makes them.
		/// </summary>
		public static CookieContainer cookies = new CookieContainer();

		#region [-- 方法 --]

		/// <summary>
		/// Takes a process that is either already running or was just started; IsIconic decides
		/// whether the window needs restoring before SetForegroundWindow raises it, and both calls
		/// act on the main window handle as the process reports it at that moment.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void HandleRunningInstance(Process instance)
		{
			//Make sure the window is not minimized or maximized
			if (IsIconic(instance.MainWindowHandle))
				ShowWindowAsync(instance.MainWindowHandle, /*SW_RESTORE*/ 9);

			//Set the real intance to foreground window
			SetForegroundWindow(instance.MainWindowHandle);
		}

		/// <summary>
		/// A static constructor runs once, before the first use of any ClientCommon member, so the
		/// calling-assembly check always precedes every helper here; an exception thrown by it
		/// reaches that first caller wrapped in a TypeInitializationException, and the type stays
		/// unusable afterwards.
		/// </summary>
		static ClientCommon()
		{
			ValideAssembly.ValideCallingAssembly();
		}

		/// <summary>
		/// Coin-price cache filled by GetConvertCoinConfig; once set it is returned on every later
		/// call, and the code here never clears it, so changed prices are not seen until the
		/// process restarts.
		/// </summary>
		private static ConvertCoinConfig _config;
		/// <summary>
		/// Key text handed to Pellatix_RSA by Decrypt and DecryptReturnString to turn encrypted
		/// service replies back into plaintext.
		/// </summary>
		private static string primarykey = "<RSA_PRIVATE_KEY>";
		/// <summary>
		/// Key text handed to Pellatix_RSA by Encrypt for outgoing values such as request tickets
		/// and the machine code.
		/// </summary>
		private static string publicKey = "<RSA_PUBLIC_KEY>";
		/// <summary>
		/// Counts retries made by the recursive DownloadProvinceJsonFile; it is reset to zero on
		/// success and again just before the final rethrow, so each top-level call starts counting
		/// from zero.
		/// </summary>
		private static int downloadProvinceJsonFileRetryNum = 0;
		/// <summary>
		/// Failure limit for PostDataReturnString and for the retry loops of the region and data
		/// queries: with 3, a call gives up after three attempts that throw, sleeping 100 ms after
		/// each of them.
		/// </summary>
		private static int maxRetryCount = 3;
		/// <summary>
		/// A single WKTReader reused by the Get...Feature methods to turn region WKT text into
		/// geometries.
		/// </summary>
		private static WKTReader reader = new WKTReader();

		/// <summary>
		/// Maps a product to the software name sent to the services: three names come from the
		/// ClientContext executable names, GIS4CAD is a literal, and products without a case, such
		/// as GeoConverter3D, give null, which Login then leaves out of its form.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetSoftName(ProductName productName)
		{
			switch (productName)
			{
				case ProductName.GeoConverter:
					return ClientContext.GeoConverterExeName;
				case ProductName.GIS4CAD:
					return "GIS4CAD";
				case ProductName.MapBrowser:
					return ClientContext.MapBrowserExeName;
				case ProductName.Map3DBrowser:
					return ClientContext.Map3DBrowserExeName;
				case ProductName.MapDownloader:
					return ClientContext.MapDownloaderExeName;
				default:
					return null;
			}
		}
		/// <summary>
		/// Chinese display name used as the title of the other-device message box; products without
		/// a case give null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetSoftCnName(ProductName productName)
		{
			switch (productName)
			{
				case ProductName.GeoConverter:
					return "矢量格式转换软件";
				case ProductName.GIS4CAD:
					return "GIS4CAD";
				case ProductName.MapBrowser:
					return "地图浏览软件";
				case ProductName.Map3DBrowser:
					return "生产模型浏览软件";
				case ProductName.MapDownloader:
					return "地图下载器";
				default:
					return null;
			}
		}
		/// <summary>
        /// 是否在其它设备上登录
        /// </summary>
        /// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsLoginOnOtherDevice(ProductName productName)
        {
            // GetUser returns null when there is no token or the request fails, and the overload
            // below treats a null user as logged in elsewhere, so having no token here means true.
            UserModel user = GetUser();
            return IsLoginOnOtherDevice(user,productName);
        }
		/// <summary>
		/// Compares the machine code the server recorded for this product with the local
		/// MachineInfo.MachineCode. A null user counts as a conflict, while a blank recorded code
		/// counts as none, since no device has claimed that product yet.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsLoginOnOtherDevice(UserModel user,ProductName productName)
        {
            if (user == null)
                return true;
            string machinecode = user.MachineCode;
            // MapDownloader, MapBrowser, Map3DBrowser and GIS4CAD each have their own recorded
            // code; any other product, GeoConverter for example, keeps the account-wide
            // MachineCode read above.
            switch(productName)
            {
                case ProductName.MapDownloader:
                    machinecode=user.MapDownloaderMachineCode;
                    break;
                case ProductName.MapBrowser:
                    machinecode=user.MapBrowserMachineCode;
                    break;
                case ProductName.Map3DBrowser:
                    machinecode=user.Map3DBrowserMachineCode;
                    break;
                case ProductName.GIS4CAD:
                    machinecode=user.GIS4CADMachineCode;
                    break;
            }

            if (string.IsNullOrWhiteSpace(machinecode))
                return false;
            // Any non-blank code that differs from this machine's, compared ordinally and
            // case-sensitively, means another device holds the login.
            return machinecode!=MachineInfo.MachineCode;
        }
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsLoginOnOtherDevice(string email,ProductName productName)
        {
            // The recorded code is looked up by email through GetMachineCode instead of read from
            // a UserModel; a failed lookup returns null and therefore reads as no conflict.
            string softName = GetSoftName(productName);
            string machinecode = GetMachineCode(email, softName);
            if (string.IsNullOrWhiteSpace(machinecode))
                return false;
            return machinecode != MachineInfo.MachineCode;
        }
		/// <summary>
		/// Interactive check: when the account is held elsewhere it warns the user, opens the login
		/// dialog modally on the owner's dispatcher thread, and then returns a fresh answer fetched
		/// after the dialog closes rather than the conflict it already found. With no conflict it
		/// returns false without showing anything.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsLoginOnOtherDevice(ContentControl ctrlOwner, UserModel user, ProductName productName)
        {
            if (user == null)
                return true;
            if (IsLoginOnOtherDevice(user, productName))
            {
                RadMessageBoxHelper.Show(ctrlOwner, "账号已在其它设备登录!", GetSoftCnName(productName), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                ctrlOwner.Dispatcher.Invoke(new Action(() =>
                {
                    LoginView win = new LoginView();
                    win.DataContext = new LoginViewModel(productName);
                    win.Owner = ctrlOwner;
                    win.ShowDialog();
                }));
                // Asks again with a newly fetched user, so whatever token the dialog left in
                // ClientContext decides the result.
                return IsLoginOnOtherDevice(productName);
            }
            return false;
        }
		/// <summary>
		/// Fetches the user itself; a null result from GetUser is reported as logged in elsewhere
		/// without showing any dialog.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsLoginOnOtherDevice(ContentControl ctrlOwner, ProductName productName)
        {
            UserModel user = GetUser();
            return IsLoginOnOtherDevice(ctrlOwner,user, productName);
        }
		/// <summary>
		/// Returns true without writing anything when a shortcut of that name already exists on the
		/// current user's desktop or in the all-users Start Menu Programs folder. Otherwise it
		/// creates the Windows Script Host shell object from its CLSID, saves a .lnk on the desktop
		/// that points at exePath, and returns true; any exception, such as a COM or file-system
		/// failure, gives false.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		//创建桌面快捷方式
		public static bool CreateDesktopShortcut(string FileName, string exePath)
        {
            try
            {
                // The desktop path gets a trailing separator so plain concatenation forms the file
                // name, e.g. a FileName of Map gives <desktop>\Map.lnk.
                string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop) + "\\";
                string startMenu = Environment.GetEnvironmentVariable("ALLUSERSPROFILE") + "\\Microsoft\\Windows\\Start Menu\\Programs\\";

                if (System.IO.File.Exists(path + FileName + ".lnk") || System.IO.File.Exists(startMenu + FileName + ".lnk"))
                {
                    return true;
                }
                //实例化WshShellClass

                IWshRuntimeLibrary.WshShell wshell = (IWshRuntimeLibrary.WshShell)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8")));
                // The working directory recorded below is the process's current directory at the
                // time of the call, not the folder that contains exePath.
                IWshRuntimeLibrary.IWshShortcut shortcut = (IWshRuntimeLibrary.IWshShortcut)wshell.CreateShortcut(path + FileName + ".lnk");
                //快捷方式目标可执行文件
                shortcut.TargetPath = exePath;
                //开始位置
                shortcut.WorkingDirectory = Environment.CurrentDirectory;
                //窗口状态
                shortcut.WindowStyle = 1;
                //备   注
                shortcut.Description = FileName;
                //快捷方式执行命令
                shortcut.Arguments = "";
                //保存
                shortcut.Save();
               
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
		/// <summary>
		/// Focuses the first running process with the GeoConverter executable name when there is
		/// one. Otherwise it starts the executable from the current directory if it is there, else
		/// from a GeoConverter folder beside the startup folder; when neither exists nothing starts
		/// and no error is raised.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public static void StartGeoConverterExe()
        {
            //判断是否已经打开了一个实例           
            Process[] instances = Process.GetProcessesByName(ClientContext.GeoConverterExeName);
            //处理实例           
            if (instances.Length > 0)
            {
                HandleRunningInstance(instances[0]);
            }
            else
            {
                // A bare file name, so File.Exists and Process.Start resolve it against the
                // process's current directory.
                string filePath = ClientContext.GeoConverterExeName+ ".exe";
                if (System.IO.File.Exists(filePath))
                {
                    Process.Start(filePath);
                }
                else
                {
                    // Parent of the startup folder: for a startup folder C:\Apps\MapBrowser the
                    // second candidate is C:\Apps\GeoConverter\ followed by the executable name.
                    string ps = Directory.GetParent(System.Windows.Forms.Application.StartupPath).FullName;
                    string targetPath = System.IO.Path.Combine(ps, ProductName.GeoConverter.ToString());
                    filePath = System.IO.Path.Combine(targetPath, filePath);
                    if (System.IO.File.Exists(filePath))
                        Process.Start(filePath);
                }
            }
        }
		/// <summary>
		/// Same focus-or-start logic for the 3D converter, but it only looks in a GeoConverter3D
		/// folder beside the startup folder, never in the current directory.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public static void StartGeoConverter3DExe()
        {
            //判断是否已经打开了一个实例           
            Process[] instances = Process.GetProcessesByName(ClientContext.GeoConverter3DExeName);
            //处理实例           
            if (instances.Length > 0)
            {
                HandleRunningInstance(instances[0]);
            }
            else
            {
                string filePath = ClientContext.GeoConverter3DExeName + ".exe";
                string ps = Directory.GetParent(System.Windows.Forms.Application.StartupPath).FullName;
                string targetPath = System.IO.Path.Combine(ps, ProductName.GeoConverter3D.ToString());
                filePath = System.IO.Path.Combine(targetPath, filePath);
                if (System.IO.File.Exists(filePath))
                    Process.Start(filePath);
            }
        }
        
		/// <summary>
		/// Resolves the executable inside a Map3DBrowser folder using the search order of
		/// IsInstalled; filePath is set even when the result is false.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsMap3DBrowserInstalled(out string filePath)
		{
			string dirName = ProductName.Map3DBrowser.ToString();
			string fileName = ClientContext.Map3DBrowserExeName + ".exe";
			return IsInstalled(dirName, fileName, out filePath);
		}
		/// <summary>
		/// Asks first; on Yes it downloads into installPath through a modal ProgressWin. The result
		/// is true only when the user agreed and the window was not cancelled; whether the
		/// executable now exists is not checked.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool InstallMap3DBrowser(ContentControl window, string installPath = null)
		{
			MessageBoxResult result = MessageBoxHelper.Show(window, "当前计算机中为安装三维模型浏览器，是否立即下载?", "下载提示", MessageBoxButton.YesNo);
			if (result == MessageBoxResult.Yes)
			{
				// The default install root is two levels up from the base directory: a base of
				// C:\Apps\GeoConverter\ gives C:\Apps, because GetParent on a path with a trailing
				// separator first strips only that separator.
				if (installPath == null)
					installPath = Directory.GetParent(AppDomain.CurrentDomain.BaseDirectory).Parent.FullName;
				ProgressWin win = new ProgressWin(ClientContext.Map3DBrowser_DownloadURL, "三维模型浏览器", installPath);
				win.Message = "正在下载 三维模型浏览器......";
				// The Margin flag is set only when the current main window is a RadRibbonWindow;
				// every download helper here applies the same rule before showing the window.
				if (ClientContext.CurrentMainWindow is RadRibbonWindow)
					win.Margin = true;
				win.Owner = window;
				win.ShowDialog();
				// IsCancelled is read after ShowDialog returns, so it reflects how the download
				// window was closed.
				return !win.IsCancelled;
			}
			return false;
		}
		/// <summary>
		/// Does nothing unless the browser path is non-blank and exists. The process gets the bare
		/// file name plus the browser's folder as working directory. A model file that exists is
		/// passed with -file, and -type and -tokenid follow only when a model type is also given;
		/// with no usable model file only -tokenid is passed, and only when a token exists.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void StartMap3DBrowser(string map3DBrowserFile, string modelFilename = null, string modelType = null)
		{
			if (!string.IsNullOrWhiteSpace(map3DBrowserFile) && File.Exists(map3DBrowserFile))
			{
				Process process = new Process();
				process.StartInfo.FileName = Path.GetFileName(map3DBrowserFile);
				process.StartInfo.WorkingDirectory = Path.GetDirectoryName(map3DBrowserFile);
				if (!string.IsNullOrWhiteSpace(modelFilename) && File.Exists(modelFilename))
				{
					process.StartInfo.Arguments = "-file \"" + modelFilename + "\"";
					if (!string.IsNullOrWhiteSpace(modelType))
					{
						process.StartInfo.Arguments += " -type \"" + modelType + "\"";
						// The token is concatenated as it is, so a null token here produces an
						// empty quoted value after -tokenid.
						process.StartInfo.Arguments += " -tokenid \"" + ClientContext.TokenID + "\"";
					}
				}
				else
				{
					if (ClientContext.TokenID != null)
						process.StartInfo.Arguments = "-tokenid \"" + ClientContext.TokenID + "\"";
				}
				// A new process is started on every call; unlike the converter launchers, no
				// running instance is looked for first.
				process.Start();

				//处理实例
				HandleRunningInstance(process);
			}
		}
		/// <summary>
		/// The map browser is looked for in folders named GeoConverter, not MapBrowser, and
		/// InstallMapBrowser downloads from the GeoConverter URL to match.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsMapBrowserInstalled(out string filePath)
		{
			string dirName = ProductName.GeoConverter.ToString();
			string fileName = ClientContext.MapBrowserExeName + ".exe";
			return IsInstalled(dirName, fileName, out filePath);
		} 
		/// <summary>
		/// Same prompt-and-download flow as InstallMap3DBrowser, using the GeoConverter download
		/// URL and the same default root two levels above the base directory.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool InstallMapBrowser(ContentControl window, string installPath = null)
		{
			MessageBoxResult result = MessageBoxHelper.Show(window, "当前计算机中为安装二三维GIS地图，是否立即下载?", "下载提示", MessageBoxButton.YesNo);
			if (result == MessageBoxResult.Yes)
			{
				if (installPath == null)
					installPath = Directory.GetParent(AppDomain.CurrentDomain.BaseDirectory).Parent.FullName;
				ProgressWin win = new ProgressWin(ClientContext.GeoConverter_DownloadURL, "二三维GIS地图", installPath);
				win.Message = "正在下载 二三维GIS地图......";
				if (ClientContext.CurrentMainWindow is RadRibbonWindow)
					win.Margin = true;
				win.Owner = window;
				win.ShowDialog();
				return !win.IsCancelled;
			}
			return false;
		}
		/// <summary>
		/// Each start path is quoted and appended after a space, then -tokenid and the quoted token
		/// follow: paths a.shp and b.shp give  "a.shp" "b.shp" -tokenid "&lt;token&gt;" . The paths
		/// are not checked for existence, and with no paths only -tokenid is passed, and only when
		/// a token exists.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void StartMapBrowser(string mapBrowserFile, params string[] startPaths)
		{
            if (!string.IsNullOrWhiteSpace(mapBrowserFile) && File.Exists(mapBrowserFile))
			{
				Process process = new Process();
				process.StartInfo.FileName = Path.GetFileName(mapBrowserFile);
				process.StartInfo.WorkingDirectory = Path.GetDirectoryName(mapBrowserFile);
				if (startPaths != null && startPaths.Length > 0)
				{
					foreach (string startPath in startPaths)
					{
						process.StartInfo.Arguments += " \"" + startPath + "\"";
					}
					process.StartInfo.Arguments += " -tokenid \"" + ClientContext.TokenID + "\" ";
				}
				else
				{
					if (ClientContext.TokenID != null)
						process.StartInfo.Arguments = "-tokenid \"" + ClientContext.TokenID + "\"";
				}
				process.Start();

				//处理实例
				HandleRunningInstance(process);
			}
		}
		/// <summary>
		/// Resolves the downloader inside a MapDownloader folder through the search order of
		/// IsInstalled.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsMapDownloaderInstalled(out string filePath)
		{
			string dirName = ProductName.MapDownloader.ToString();
			string fileName = ClientContext.MapDownloaderExeName + ".exe";
			return IsInstalled(dirName, fileName, out filePath);
		}
		/// <summary>
		/// Same prompt-and-download flow, taking the URL from
		/// ClientContext.MapDownloader_DownloadURL.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool InstallMapDownloader(ContentControl window, string installPath = null)
		{
			MessageBoxResult result = MessageBoxHelper.Show(window, "当前计算机中为安装地图下载器，是否立即下载?", "下载提示", MessageBoxButton.YesNo);
			if (result == MessageBoxResult.Yes)
			{
				string downloadUrl = ClientContext.MapDownloader_DownloadURL;
				if (installPath == null)
					installPath = Directory.GetParent(AppDomain.CurrentDomain.BaseDirectory).Parent.FullName;
				ProgressWin win = new ProgressWin(downloadUrl, "地图下载器", installPath);
				win.Message = "正在下载 地图下载器......";
				if (ClientContext.CurrentMainWindow is RadRibbonWindow)
					win.Margin = true;
				win.Owner = window;
				win.ShowDialog();
				return !win.IsCancelled;
			}
			return false;
		}
		/// <summary>
		/// Starts the downloader without the shell so that its standard output can be redirected,
		/// which is why FileName holds the full path. Arguments are built as in StartMapBrowser.
		/// With isWaitForExit it blocks until the process ends and returns its output parsed as a
		/// JSON string array; otherwise, and for a blank or absent path or output that does not
		/// parse, it returns null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static List<string> StartMapDownloader(string mapDownloaderFile, List<string> args = null, bool isWaitForExit = false)
		{
			if (!string.IsNullOrWhiteSpace(mapDownloaderFile))
			{
				Process process = new Process();
				process.StartInfo.RedirectStandardOutput = true;
				process.StartInfo.UseShellExecute = false;
				process.StartInfo.FileName = mapDownloaderFile;
				if (File.Exists(mapDownloaderFile))
				{

					if (args != null && args.Count > 0)
					{
						foreach (var arg in args)
						{
							process.StartInfo.Arguments += " \"" + arg + "\"";
						}
						process.StartInfo.Arguments += " -tokenid \"" + ClientContext.TokenID + "\" ";
					}
					else
					{
						if (ClientContext.TokenID != null)
							process.StartInfo.Arguments = "-tokenid \"" + ClientContext.TokenID + "\"";
					}
					process.Start();
					//处理实例
					HandleRunningInstance(process);
					if (isWaitForExit)
					{
						// All output is read before WaitForExit: if the child filled the
						// redirected pipe while this thread waited for it to exit, both processes
						// would block.
						string filePath = process.StandardOutput.ReadToEnd();
						process.WaitForExit();
						try
						{
							// The output is expected to be a JSON array of strings, e.g.
							// ["a.shp","b.shp"]; a parse error is swallowed and the method ends
							// with null.
							return JsonConvert.DeserializeObject<List<string>>(filePath);
						}
						catch
						{
						}
					}
				}
			}
			return null;
		}
        /// <summary>
        /// Builds a quoted, space-separated argument list from the non-blank directories and starts
        /// the OSGB browser from Tools\OSGBBrowser under the parent of the startup folder. Nothing
        /// starts when the array is null or empty, when every entry is blank, or when the
        /// executable is absent.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void StartOsgbBrowser(params string[] osgDirs)
        {
            if (osgDirs == null || osgDirs.Length == 0)
                return;

            string fileName = ClientContext.OSGBBrowserExeName + ".exe";
            string ps = Directory.GetParent(System.Windows.Forms.Application.StartupPath).FullName;
            //需要设置的程序目录
            string targetPath = System.IO.Path.Combine(ps, "Tools\\OSGBBrowser");
            string filePath = System.IO.Path.Combine(targetPath, fileName);
            if (File.Exists(filePath))
            {
                Process process = new Process();
                process.StartInfo.FileName = fileName;
                process.StartInfo.WorkingDirectory = targetPath;
                // arg stays null until the first non-blank entry; concatenation treats null as
                // empty, so a first directory d1 gives  "d1" with its leading space.
                string arg = null;
                foreach (string osgDir in osgDirs)
                {
                    if (!string.IsNullOrWhiteSpace(osgDir))
                        arg += " \"" + osgDir + "\"";
                }
                // Every entry was blank, so there is nothing to open.
                if (arg == null)
                    return;
                process.StartInfo.Arguments = arg;
                process.Start();

                //处理实例
                HandleRunningInstance(process);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
		private static bool IsInstalled(string dirName, string fileName, out string filePath)
		{
			// Searches in order: beside the startup folder, inside it, the GeoSaaS app path, then
			// VeldaVia under Program Files (x86) and Program Files. filePath is left at the last
			// candidate even when nothing is found.
			string ps = Directory.GetParent(System.Windows.Forms.Application.StartupPath).FullName;
			//需要设置的程序目录
			string targetPath = System.IO.Path.Combine(ps, dirName);
			// Each candidate overwrites filePath before its File.Exists test, so on success
			// filePath is exactly the path that was found.
			filePath = System.IO.Path.Combine(targetPath, fileName);
			if (System.IO.File.Exists(filePath))
				return true;
			else
			{
				targetPath = System.IO.Path.Combine(System.Windows.Forms.Application.StartupPath, dirName);
				filePath = System.IO.Path.Combine(targetPath, fileName);
				if (System.IO.File.Exists(filePath))
					return true;
				else
				{
					//需要设置的程序目录
					targetPath = System.IO.Path.Combine(ClientContext.GeoSaaSAppPath, dirName);
					filePath = System.IO.Path.Combine(targetPath, fileName);
					if (System.IO.File.Exists(filePath))
						return true;
					else
					{
						//需要设置的程序目录
						targetPath = System.IO.Path.Combine(ClientContext.ProgramFilesX86, "VeldaVia", dirName);
						filePath = System.IO.Path.Combine(targetPath, fileName);
						if (System.IO.File.Exists(filePath))
							return true;
						else
						{
							//需要设置的程序目录
							targetPath = System.IO.Path.Combine(ClientContext.ProgramFiles, "VeldaVia", dirName);
							filePath = System.IO.Path.Combine(targetPath, fileName);
							if (System.IO.File.Exists(filePath))
								return true;
							else
								return false;
						}
					}
				}
			}
		}
		/// <summary>
		/// Checks only that a GDAL folder exists under the base directory; its contents are not
		/// inspected. The base directory is joined by plain concatenation, relying on its trailing
		/// separator.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool GDAL_DLL_IsExist()
		{
			string sourcePath = System.AppDomain.CurrentDomain.BaseDirectory + "GDAL\\";
			return Directory.Exists(sourcePath);
		}
		/// <summary>
		/// ClientContext.ChinaBoundaryFile is treated as a path relative to the base directory and
		/// joined the same way.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool ChinaBoundary_IsExist()
		{
			string sourcePath = System.AppDomain.CurrentDomain.BaseDirectory + ClientContext.ChinaBoundaryFile;
			return File.Exists(sourcePath);
		}
		/// <summary>
		/// Unlike the other download helpers it does not ask first: the window opens at once with a
		/// null install path, leaving the destination to ProgressWin. The result is true only when
		/// the window was not cancelled.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool InstallChinaBoundary(ContentControl window)
		{
			string downloadUrl = ClientContext.ChinaBoundary_DownloadURL;
			ProgressWin win = new ProgressWin(downloadUrl, "《" + ClientContext.ChinaBoundaryFile + "》下载", null);
			win.Message = "正在下载 " + ClientContext.ChinaBoundaryFile + "......";
			if (ClientContext.CurrentMainWindow is RadRibbonWindow)
				win.Margin = true;
			win.Owner = window;
			win.ShowDialog();
			return !win.IsCancelled;
		}
		/// <summary>
		/// Asks, then downloads the GDAL runtime with a null install path; true only when the user
		/// agreed and the download window was not cancelled.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool InstallGDAL(ContentControl window)
		{
			MessageBoxResult result = MessageBoxHelper.Show(window,
												"当前计算机中春初GDAL运行库，是否立即下载安装?",
												"下载提示",
												MessageBoxButton.YesNo);
			if (result == MessageBoxResult.Yes)
			{
				string downloadUrl = ClientContext.GDAL_DownloadURL;
				ProgressWin win = new ProgressWin(downloadUrl, "GDAL运行库下载", null);
				win.Message = "正在下载 GDAL运行库......";
				if (ClientContext.CurrentMainWindow is RadRibbonWindow)
					win.Margin = true;
				win.Owner = window;
				win.ShowDialog();
				return !win.IsCancelled;
			}
			return false;
		}
		/// <summary>
		/// Chooses the x64 package on a 64-bit operating system and the x86 one otherwise; the
		/// choice follows the OS, not the bitness of this process.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool InstallVC(ContentControl window)
		{
			MessageBoxResult result = MessageBoxHelper.Show(window,
												"当前计算机中春初Visual C++ 运行库，是否立即下载安装?",
												"下载提示",
												MessageBoxButton.YesNo);
			if (result == MessageBoxResult.Yes)
			{
				string downloadUrl = ClientContext.VC_x86_DownloadURL;
				if (Is64BitOperatingSystem())
					downloadUrl = ClientContext.VC_x64_DownloadURL;
				ProgressWin win = new ProgressWin(downloadUrl, "Visual C++ 运行库下载", null);
				win.Message = "正在下载 Visual C++ 运行库......";
				if (ClientContext.CurrentMainWindow is RadRibbonWindow)
					win.Margin = true;
				win.Owner = window;
				win.ShowDialog();
				return !win.IsCancelled;
			}
			return false;
		}
		/// <summary>
		/// Same architecture choice and prompt flow for the KB2533623 update.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool InstallKB2533623(ContentControl window)
		{
			MessageBoxResult result = MessageBoxHelper.Show(window,
												"当前计算机中春初KB2533623补丁，是否立即下载安装?",
												"下载提示",
												MessageBoxButton.YesNo);
			if (result == MessageBoxResult.Yes)
			{
				string downloadUrl = ClientContext.KB2533623_x86_DownloadURL;
				if (Is64BitOperatingSystem())
					downloadUrl = ClientContext.KB2533623_x64_DownloadURL;
				ProgressWin win = new ProgressWin(downloadUrl, "KB2533623补丁下载", null);
				win.Message = "正在下载 KB2533623补丁......";
				if (ClientContext.CurrentMainWindow is RadRibbonWindow)
					win.Margin = true;
				win.Owner = window;
				win.ShowDialog();
				return !win.IsCancelled;
			}
			return false;
		}
		/// <summary>
		/// Same architecture choice and prompt flow for the Access Database Engine runtime.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool InstallACE(ContentControl window)
		{
			MessageBoxResult result = MessageBoxHelper.Show(window,
												"当前计算机中春初Microsoft Access Database Engine运行库，是否立即下载安装?",
												"下载提示",
												MessageBoxButton.YesNo);
			if (result == MessageBoxResult.Yes)
			{
				string downloadUrl = ClientContext.ACE_x86_DownloadURL;
				if (Is64BitOperatingSystem())
					downloadUrl = ClientContext.ACE_x64_DownloadURL;
				ProgressWin win = new ProgressWin(downloadUrl, "Microsoft Access Database Engine运行库下载", null);
				win.Message = "正在下载 Microsoft Access Database Engine运行库......";
				if (ClientContext.CurrentMainWindow is RadRibbonWindow)
					win.Margin = true;
				win.Owner = window;
				win.ShowDialog();
				return !win.IsCancelled;
			}
			return false;
		}
		/// <summary>
		/// Same flow for the .NET Framework 4.0 package, picking the x64 or x86 URL by operating
		/// system.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool InstallNDP40_KB2468871(ContentControl window)
		{
			MessageBoxResult result = MessageBoxHelper.Show(window,
												"当前计算机未安装Microsoft .NET Framework 4.0，请先安装" +
												"，是否立即下载安装?",
												"下载提示",
												MessageBoxButton.YesNo);
			if (result == MessageBoxResult.Yes)
			{
				string downloadUrl = ClientContext.NDP40_KB2468871_x86_DownloadURL;
				if (Is64BitOperatingSystem())
					downloadUrl = ClientContext.NDP40_KB2468871_x64_DownloadURL;
				ProgressWin win = new ProgressWin(downloadUrl, "Microsoft .NET Framework 4.0下载", null);
				win.Message = "正在下载 Microsoft .NET Framework 4.0......";
				if (ClientContext.CurrentMainWindow is RadRibbonWindow)
					win.Margin = true;
				win.Owner = window;
				win.ShowDialog();
				return !win.IsCancelled;
			}
			return false;
		}
		/// <summary>
		/// Builds a user-facing hint only when every input file failed the same way, judged by
		/// count: the IOException logs must number exactly as many as the input paths. For two
		/// paths and two such logs the first log's message is returned, extended with guidance when
		/// it ends with the csv suggestion; with only one such log it falls through. CAD inputs get
		/// the same count test on parse-failure messages; otherwise the result is null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string DealReadException(FileFormatModel inputFormat, string[] inputFilePaths)
		{
			// A lazy query, so Any, Count and First each walk ReadLogs again.
			var sss = inputFormat.ReadLogs.Where(m => m.Exception != null && m.Exception is IOException);
			if (sss.Any() && sss.Count() == inputFilePaths.Length)
			{
				string exceptionInfo = sss.First().Exception.Message;
				// The suffix test is case-insensitive; only messages ending with that suggestion
				// get the extra lines, others are returned unchanged.
				if (exceptionInfo.EndsWith("(请尝试转换为csv格式)", StringComparison.OrdinalIgnoreCase))
					exceptionInfo = "该文件读取出现异常\r\n" + exceptionInfo + "\r\n若不能正确读取，建议修改dat中)\r\n选取目标系改为EPSG:4523 line" +
										"(1,2,3,4,5......数据为解析三维DWG实体的草图数据";
				return exceptionInfo;
			}
			else
			{
				if (inputFormat is CADFormatModel)
				{
					// Matches exceptions whose message mentions either entity-data or sketch-data
					// parsing, whatever the exception type.
					sss =
						inputFormat.ReadLogs.Where(
							m =>
							m.Exception != null &&
							(m.Exception.Message.Contains("解析实体数据") || m.Exception.Message.Contains("解析草图数据")));
					if (sss.Any() && sss.Count() == inputFilePaths.Length)
					{
						return "解析CAD数据出现异常\r\n" + "若不能正确读取，建议选取输出坐标系改为\r\nEPSG:4523 line" +
										"(1,2,3,4,5......为CAD三维实体的草图数据";
					}
				}
				return null;
			}
		}
		/// <summary>
		/// Sends an encrypted random GUID as the ticket and accepts the decrypted reply only when
		/// it echoes the same GUID and reports success, which ties the answer to this request. The
		/// data is a JSON object of integer limits; each of the two known keys overwrites its
		/// ClientContext limit, and absent keys keep the current value. A failed or mismatched
		/// reply changes nothing.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void GetConvertMaxCount()
		{
			//调用接口，获取数据

			string ticket = System.Guid.NewGuid().ToString();
			StringBuilder data = new StringBuilder();
			data.Append("ticket=" + HttpUtility.UrlEncode(Encrypt(ticket)));
			JsonResponse jr = PostDataDecrypt(data.ToString(), ClientContext.ConfigURL, "GetConvertMaxCount");
			if (jr.ticket != null && jr.ticket.ToString() == ticket && jr.success)
			{
				Dictionary<string, int> config = JsonConvert.DeserializeObject<Dictionary<string, int>>(jr.data.ToString());
				if (config != null)
				{
					if (config.ContainsKey("SingleFileConvertMaxCount"))
						ClientContext.SingleFileConvertMaxCount = config["SingleFileConvertMaxCount"];
					if (config.ContainsKey("MultiFileConvertMaxCount"))
						ClientContext.MultiFileConvertMaxCount = config["MultiFileConvertMaxCount"];
				}
			}
		}
        /// <summary>
        /// Same ticket-echo check as GetConvertMaxCount, with the optional product name added to
        /// the form. Returns 0 when the reply fails or does not echo the ticket, while a successful
        /// reply whose data is not an integer throws from int.Parse.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public static int GetMaxFeatureCount(ProductName? productName = null)
		{
			//调用接口，获取数据
			string ticket = System.Guid.NewGuid().ToString();
			StringBuilder data = new StringBuilder();
			data.Append("ticket=" + HttpUtility.UrlEncode(Encrypt(ticket)));
			if (productName != null)
				data.Append("&productName=" + HttpUtility.UrlEncode(productName.Value.ToString()));
			JsonResponse jr = PostDataDecrypt(data.ToString(), ClientContext.ConfigURL, "GetMaxFeatureCount");
			if (jr.ticket != null && jr.ticket.ToString() == ticket && jr.success)
			{
				return int.Parse(jr.data.ToString());
			}
			return 0;
		}
        /// <summary>
        /// Same ticket-echo pattern, reading a boolean; a failed or mismatched reply gives false,
        /// and data that bool.Parse rejects throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsVectorProvinceUse()
        {
            string ticket = System.Guid.NewGuid().ToString();
            StringBuilder data = new StringBuilder();
            data.Append("ticket=" + HttpUtility.UrlEncode(Encrypt(ticket)));
            JsonResponse jr = PostDataDecrypt(data.ToString(), ClientContext.ConfigURL, "IsVectorProvinceUse");
            if (jr.ticket != null && jr.ticket.ToString() == ticket && jr.success)
            {
                return bool.Parse(jr.data.ToString());
            }
            return false;
        }
		/// <summary>
		/// Posts one report per log that carries an exception, each with its own ticket from
		/// GetTicket and the current token. Line breaks are removed from the exception text, so a
		/// stack trace arrives as a single line. Replies are ignored; PostData catches its own
		/// failures, so only an exception from GetTicket leaves the loop and skips the remaining
		/// logs.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void PostExceptionLogs(LogCollection logs, string inputFormatName, string outputFormatName)
		{
			IEnumerable<Log> errorLogs = logs.Where(m => m.Exception != null);
			foreach (Log log in errorLogs)
			{
				StringBuilder data = new StringBuilder();
				string ticket = GetTicket();
				// GetTicket already returns decrypted text, and it is sent as is, unlike the
				// Encrypt(ticket) form used by the configuration queries.
				data.Append("ticket=" + HttpUtility.UrlEncode(ticket));
				data.Append("&exceptiondescription=" + HttpUtility.UrlEncode(log.Exception.ToString().Replace("\r", "").Replace("\n", "")));
				data.Append("&inputformatname=" + HttpUtility.UrlEncode(inputFormatName));
				data.Append("&outputformatname=" + HttpUtility.UrlEncode(outputFormatName));
				PostDataAddToken(data.ToString(), ClientContext.ExceptionURL);
			}
		}
		/// <summary>
		/// Sends a HEAD request and returns the numeric status as text, e.g. "200". GetResponse
		/// throws for error statuses, so a 404 comes back as the exception message rather than
		/// "404", as do timeouts and name-resolution failures.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetWebStatusCode(string url, int timeout = 1000)
		{
			HttpWebRequest myHttpWebRequest = null;
			try
			{
				myHttpWebRequest = (HttpWebRequest)WebRequest.CreateDefault(new Uri(url));//Url是要访问的网站地址
				myHttpWebRequest.Method = "HEAD";
				// Milliseconds: the default 1000 allows one second for the request.
				myHttpWebRequest.Timeout = timeout;
				HttpWebResponse response = (HttpWebResponse)myHttpWebRequest.GetResponse();
				int statusCode = Convert.ToInt32(response.StatusCode);
				return statusCode.ToString();
			}
			catch (Exception e)
			{
				return e.Message;
			}
			finally
			{
				if (myHttpWebRequest != null)
				{
					// Abort in finally releases the request whether it succeeded or threw.
					myHttpWebRequest.Abort();
					myHttpWebRequest = null;
				}
			}
		}
		/// <summary>
		/// Public entry point for the connection check in Online.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool CheckOnline(string exeName = null)
		{
			return Online(exeName);
		}
		/// <summary>
		/// Posts an encrypted random ticket, plus the executable name when given, to the connect
		/// service and decrypts the reply. The result is true only when the reply echoes the same
		/// ticket and reports success; a transport or decryption failure becomes an unsuccessful
		/// response and so ends as false.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static bool Online(string exeName = null)
		{
			StringBuilder debugInfo = new StringBuilder();
			debugInfo.AppendLine(exeName);
			string ticket = System.Guid.NewGuid().ToString();
			debugInfo.AppendLine(ticket);
			StringBuilder data = new StringBuilder();
			data.Append("ticket=" + HttpUtility.UrlEncode(Encrypt(ticket)));
			if (!string.IsNullOrWhiteSpace(exeName))
				data.Append("&exeName=" + HttpUtility.UrlEncode(exeName));
			debugInfo.AppendLine(data.ToString());
			JsonResponse jr = PostDataDecrypt(data.ToString(), ClientContext.ConnectURL, null);
			debugInfo.AppendLine(JsonConvert.SerializeObject(jr));
			// A missing or different ticket rejects the reply even when it claims success.
			if (jr.ticket == null || (jr.ticket != null && jr.ticket.ToString() != ticket))
			{
				return false;
			}
			return jr.success;
		}
		//检查可用网络
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsConnectInternet()
		{
			return PingMethod("www.taobao.com") || PingMethod("www.baidu.com") || PingMethod("www.QQ.com");
		}
		//通过ping命令检查网络连接
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static bool PingMethod(string host)
		{
			bool result = false;
			try
			{
				using (Ping pingSender = new Ping())
				{
					PingReply reply = pingSender.Send(host, 120);
					//判断状态
					if (reply.Status == IPStatus.Success)
					{
						result = true;
					}
				}
			}
			catch (PingException)
			{
			}
			return result;
		}
		/// <summary>
		/// Downloads the ticket endpoint with the shared cookies and a 30-second timeout, decodes
		/// the bytes as UTF-8 (code page 65001) and decrypts them. A decryption failure gives null,
		/// while network errors are not caught and reach the caller.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetTicket()
        {
			using (WebClientEx wb = new WebClientEx(cookies, 30000))
			{
				Encoding encoding = System.Text.Encoding.GetEncoding(65001);
				byte[] responseArray = wb.DownloadData(ClientContext.TicketURL);
				string s = encoding.GetString(responseArray);
				return DecryptReturnString(s);
			}            
        }
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetDownloadTicket()
		{
			// Uses the default download-ticket URL; the retrying data methods call this inside
			// their try blocks, so a failed ticket fetch counts as one failed attempt.
			return GetDownloadTicket(ClientContext.DownloadTicketURL);
		}
		/// <summary>
		/// Same download-and-decrypt steps as GetTicket against a caller-chosen URL; network errors
		/// propagate.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetDownloadTicket(string ticketUrl)
		{
			using (WebClientEx wb = new WebClientEx(cookies, 30000))
			{
				//获取返回值字符串的编码格式
				Encoding encoding = System.Text.Encoding.GetEncoding(65001);
				byte[] responseArray = wb.DownloadData(ticketUrl);
				string s = encoding.GetString(responseArray);
				return DecryptReturnString(s);
			}
		}
		/// <summary>
		/// Asks the help service for its time with op=GetDateTime, decrypts the text and parses it
		/// with the current culture's date rules. An unparseable reply, a failed decryption or any
		/// network error gives null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static DateTime? GetServerTime()
		{
			try
			{
				using (WebClientEx wb = new WebClientEx(cookies, 30000))
				{
					//获取返回值字符串的编码格式
					Encoding encoding = System.Text.Encoding.GetEncoding(65001);
					byte[] responseArray = wb.DownloadData(ClientContext.HelpURL + "?op=GetDateTime");
					string s = encoding.GetString(responseArray);
					string responseText = DecryptReturnString(s);
					DateTime responseDateTime;
					if (DateTime.TryParse(responseText, out responseDateTime))
						return responseDateTime;
					return null;
				}
			}
			catch
			{
				return null;
			}
		}
		/// <summary>
		/// Posts the two order numbers unencrypted and expects a plain true or false. Text that
		/// bool.TryParse rejects gives false, while a request that fails all retries throws from
		/// PostDataReturnString.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool GetOrderExist(string order_sn, string out_order_sn)
		{
			//调用接口，获取数据
			StringBuilder data = new StringBuilder();
			data.Append("order_sn=" + HttpUtility.UrlEncode(order_sn));
			data.Append("&out_order_sn=" + HttpUtility.UrlEncode(out_order_sn));
			string s = PostDataReturnString(data.ToString(), ClientContext.RechargeURL, "GetOrderExist");
			bool rel;
			if (bool.TryParse(s, out rel))
				return rel;
			return false;
		}
		
		/// <summary>
		/// Decides on the seventh coin price: a price of 0 there returns false, anything else true.
		/// A failed list request yields an empty list from GetConvertCoinList, so the index throws
		/// and the catch answers true, as it does for any list shorter than seven.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsRecharge()
		{
			try
			{
				//调用接口，获取数据
				List<ConvertCoinPrice> coinList = GetConvertCoinList();
				if (coinList[6].Price == 0)//Pro版
					return false;
				else
					return true;
			}
			catch
			{
				return true;
			}
		}
		/// <summary>
		/// Builds the login form: email, the password as given, the optional version and software
		/// name, this machine's code encrypted with the public key, and for GIS4CAD the attach
		/// value. The reply is parsed as plain JSON, not decrypted; on success its data is the
		/// token, which AutoLogin stores.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public static JsonResponse Login(string email, string encryptPassword, ProductName productName, string versionInfo, string attach = null)
		{
			//调用接口，获取数据
			StringBuilder data = new StringBuilder();
			data.Append("email=" + HttpUtility.UrlEncode(email));
            data.Append("&password=" + HttpUtility.UrlEncode(encryptPassword) );
			if (!string.IsNullOrWhiteSpace(versionInfo))
				data.Append("&versionInfo=" + HttpUtility.UrlEncode(versionInfo));
            string softName = GetSoftName(productName);
            if (!string.IsNullOrWhiteSpace(softName))
                data.Append("&softName=" + HttpUtility.UrlEncode(softName));
            
            // The machine code travels encrypted; IsLoginOnOtherDevice later compares the codes
            // stored on the user with MachineInfo.MachineCode.
            data.Append("&machineCode=" + HttpUtility.UrlEncode(Encrypt(MachineInfo.MachineCode)));
            if (productName == ProductName.GIS4CAD)
                data.Append("&attach=" + HttpUtility.UrlEncode(attach));
			return PostData(data.ToString(), ClientContext.LoginURL);
		}
		/// <summary>
		/// Loads the coin prices once and keeps them in _config. Without a token nothing is
		/// requested and null is returned; a failed reply also leaves _config null, so the next
		/// call tries again. On success each known ConvertType, matched case-insensitively, fills
		/// one property, and types absent from the reply keep the defaults of a new
		/// ConvertCoinConfig.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ConvertCoinConfig GetConvertCoinConfig(ContentControl window, ProductName productName, string versionInfo)
		{
			if (_config == null)
			{
				if (!string.IsNullOrWhiteSpace(ClientContext.TokenID))
				{
					StringBuilder data = new StringBuilder();
					// The empty form still gets the token appended by PostDataAddToken, and a
					// missing-token reply leads to one auto-login and a second post.
					JsonResponse jr = PostDataAndAutoLogin(window, productName, versionInfo, data.ToString(), ClientContext.ConvertCoinURL,"config");

					if (jr != null && jr.success)
					{

						var convertCoinConfigModels = JsonConvert.DeserializeObject<List<ConvertCoinConfigModel>>(jr.data.ToString());
						_config = new ConvertCoinConfig();
						var m = convertCoinConfigModels.FirstOrDefault(m1 => m1.ConvertType.Equals("registerreferrer", StringComparison.OrdinalIgnoreCase));
						if (m != null)
							_config.ReferrerRegiserCoin = m.ConvertCoin;
						m = convertCoinConfigModels.FirstOrDefault(m1 => m1.ConvertType.Equals("loginreferrer", StringComparison.OrdinalIgnoreCase));
						if (m != null)
							_config.ReferrerFirstLoginCoin = m.ConvertCoin;
						m = convertCoinConfigModels.FirstOrDefault(m1 => m1.ConvertType.Equals("convertreferrer", StringComparison.OrdinalIgnoreCase));
						if (m != null)
							_config.ReferrerFirstConvertCoin = m.ConvertCoin;
						m = convertCoinConfigModels.FirstOrDefault(m1 => m1.ConvertType.Equals("singleConvert", StringComparison.OrdinalIgnoreCase));
						if (m != null)
							_config.SingleConvertCoin = m.ConvertCoin;
						m = convertCoinConfigModels.FirstOrDefault(m1 => m1.ConvertType.Equals("batchConvert", StringComparison.OrdinalIgnoreCase));
						if (m != null)
							_config.BatchConvertCoin = m.ConvertCoin;
						m = convertCoinConfigModels.FirstOrDefault(m1 => m1.ConvertType.Equals("mergeConvert", StringComparison.OrdinalIgnoreCase));
						if (m != null)
							_config.MergeConvertCoin = m.ConvertCoin;
						m = convertCoinConfigModels.FirstOrDefault(m1 => m1.ConvertType.Equals("coordConvert", StringComparison.OrdinalIgnoreCase));
						if (m != null)
							_config.CoordConvertCoin = m.ConvertCoin;
						m = convertCoinConfigModels.FirstOrDefault(m1 => m1.ConvertType.Equals("everyfileConvert", StringComparison.OrdinalIgnoreCase));
						if (m != null)
							_config.EveryFileConvertCoin = m.ConvertCoin;
						m = convertCoinConfigModels.FirstOrDefault(m1 => m1.ConvertType.Equals("3dmodelConvert", StringComparison.OrdinalIgnoreCase));
						if (m != null)
							_config._3DModelConvertCoin = m.ConvertCoin;
						m = convertCoinConfigModels.FirstOrDefault(m1 => m1.ConvertType.Equals("3dtilesConvert", StringComparison.OrdinalIgnoreCase));
						if (m != null)
							_config._3DTilesConvertCoin = m.ConvertCoin;
					}
				}
			}
			return _config;
		}
		/// <summary>
		/// Queries the user service by email. PostData turns request failures into an unsuccessful
		/// response, so an unreachable service gives null rather than an exception.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetMachineCode(string email, string softName = null)
		{
			StringBuilder data = new StringBuilder();
			data.Append("email=" + HttpUtility.UrlEncode(email));
			var jr = PostData(data.ToString(), ClientContext.UserURL, "GetMachineCode");
			if (jr.success)
				return jr.data.ToString();
			return null;
		}
		/// <summary>
		/// Without a token it returns null at once and never tries to log in. The form carries only
		/// the token, and the reply is decrypted before the user is read from it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public static UserModel GetUser()
        {
            if (!string.IsNullOrWhiteSpace(ClientContext.TokenID))
            {
                StringBuilder data = new StringBuilder();
                JsonResponse jr = PostDataDecryptAddToken(data.ToString(), ClientContext.UserURL,"GetUser");
                
                if (jr.success)
                    return JsonConvert.DeserializeObject<UserModel>(jr.data.ToString());
            }
            return null;
        }
		/// <summary>
		/// Like GetUser() but, when the server flags a missing token, logs in silently with the
		/// stored credentials and asks once more; no dialog is shown.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public static UserModel GetUser(ProductName productName, string versionInfo)
        {
            if (!string.IsNullOrWhiteSpace(ClientContext.TokenID))
            {
                StringBuilder data = new StringBuilder();
                JsonResponse jr = PostDataDecryptAndAutoLogin(productName, versionInfo, data.ToString(), ClientContext.UserURL, "GetUser");

				if (jr.success)
					return JsonConvert.DeserializeObject<UserModel>(jr.data.ToString());
            }
            return null;
        }
        /// <summary>
        /// Same as the overload above, except that a failed silent login falls back to the login
        /// dialog owned by window before the single retry.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static UserModel GetUser(ContentControl window, ProductName productName, string versionInfo)
        {
            if (!string.IsNullOrWhiteSpace(ClientContext.TokenID))
            {
                StringBuilder data = new StringBuilder();
				JsonResponse jr = PostDataDecryptAndAutoLogin(window, productName, versionInfo, data.ToString(), ClientContext.UserURL, "GetUser");

				if (jr != null && jr.success)
				{
					return JsonConvert.DeserializeObject<UserModel>(jr.data.ToString());
				}
            }
            return null;
        }
		/// <summary>
		/// Unlike the GetUser overloads it does not test the token first: without one the form goes
		/// out empty, and the auto-login path decides whether the retry succeeds.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static MemberLevel GetMemberLevel(ContentControl window, ProductName productName, string versionInfo)
		{
			StringBuilder data = new StringBuilder();
			JsonResponse jr = PostDataAndAutoLogin(window, productName, versionInfo, data.ToString(), ClientContext.MemberURL, "GetMemberLevelInfo");
			if (jr.success)
			{
				return JsonConvert.DeserializeObject<MemberLevel>(jr.data.ToString());
			}
			return null;
		}
        /// <summary>
        /// Requires a token locally but posts with PostData, so the token itself is not sent; null
        /// on failure.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<MemberLevel> GetMemberLevelList()
        {
            if (!string.IsNullOrWhiteSpace(ClientContext.TokenID))
            {
                StringBuilder data = new StringBuilder();
                JsonResponse jr = PostData(data.ToString(), ClientContext.MemberURL, "GetMemberLevelList");
                if (jr.success)
                {
                    return JsonConvert.DeserializeObject<List<MemberLevel>>(jr.data.ToString());
                }
            }
            return null;
        }
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static List<ConvertCoinPrice> GetConvertCoinList()
		{
			StringBuilder data = new StringBuilder();
			// The request body is empty and no token is added.
			JsonResponse jr = PostData(data.ToString(), ClientContext.ConvertCoinURL, "GetConvertCoinList");
			if (jr.success)
				return JsonConvert.DeserializeObject<List<ConvertCoinPrice>>(jr.data.ToString());
			// An empty list, never null: callers count the prices before they pick one.
			return new List<ConvertCoinPrice>();
		}
		/// <summary>
		/// Returns null on failure, unlike GetConvertCoinList, which returns an empty list.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public static List<HelpInfo> GetHelpInfo()
        {

            StringBuilder data = new StringBuilder();
            JsonResponse jr = PostData(data.ToString(), ClientContext.HelpURL, "GetHelpInfo");
            if (jr.success)
            {
                return JsonConvert.DeserializeObject<List<HelpInfo>>(jr.data.ToString()); 
            }
            return null;
        }
		[MethodImpl(MethodImplOptions.NoInlining)]
        public static void CheckTokenAndLogin(ContentControl window, ProductName productName)
        {
            // Uses the default prompt asking whether to log in now.
            CheckTokenAndLogin("您当前没有登录，是否现在登录?", window, productName);
        }
		/// <summary>
		/// Does nothing when a token exists. Otherwise it runs on the window's UI thread through
		/// Dispatcher.Invoke, so worker threads can call it, and the caller blocks until the
		/// message box and then the modal login dialog are closed.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void CheckTokenAndLogin(string message, ContentControl window, ProductName productName)
		{
			//判断TokenID是否为空
			if (string.IsNullOrWhiteSpace(ClientContext.TokenID))
			{
				window.Dispatcher.Invoke(new Action(() =>
				 {
					 MessageBoxResult result = RadMessageBox.Show(window, message, null, MessageBoxButton.OK, MessageBoxImage.Exclamation);
					 if (result == MessageBoxResult.OK)
					 {
						 LoginView loginView = new LoginView();
						 loginView.DataContext = new LoginViewModel(productName);
						 loginView.Owner = window;
						 loginView.ShowDialog();
					 }
				 }));				
			}
		}
        //自动登录
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool AutoLogin(ProductName productName, string versionInfo, string attach = null)
        {
            // Silent login with the remembered email and password from UserModel.Default; without
            // both it returns false at once. A blank versionInfo falls back to the calling
            // executable's version. On success the returned data becomes ClientContext.TokenID,
            // which every AddToken call sends from then on; on failure the current token is left
            // as it is.
            if (!string.IsNullOrWhiteSpace(UserModel.Default.Email) && !string.IsNullOrWhiteSpace(UserModel.Default.Password))
            {
				if (string.IsNullOrWhiteSpace(versionInfo))
					versionInfo = ClientContext.CallExeVersion.ToString();
                JsonResponse jr = Login(UserModel.Default.Email, UserModel.Default.Password, productName, versionInfo, attach);
                if (jr.success)
                {
                    ClientContext.TokenID = jr.data.ToString();
                    return true;
                }
            }
            return false;
        }
        //自动登录
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AutoLogin(ContentControl window, ProductName productName, string versionInfo, string attach=null)
        {
            // Falls back to the interactive prompt only when the silent login fails;
            // CheckTokenAndLogin still shows nothing if some token is already set.
            if (!AutoLogin(productName, versionInfo,attach))
                CheckTokenAndLogin(window, productName);
        }
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static JsonResponse PostDataAndAutoLogin(ContentControl window, ProductName productName, string versionInfo, string postData, string url, string op = null, string attach = null)
		{
			// postData is passed to both attempts unchanged; PostDataAddToken appends the token
			// each time, so the second post carries whatever token the login has just stored.
			JsonResponse jr = PostDataAddToken(postData, url, op);
			// Only a failed reply that also flags a missing token triggers the login; other
			// failures are returned as they are, and at most one retry is made.
			if (!jr.success && jr.IsTokenNull)
			{
				AutoLogin(window, productName, versionInfo, attach);
				jr = PostDataAddToken(postData, url, op);
			}
			return jr;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
        public static JsonResponse PostDataAndAutoLogin(ProductName productName, string versionInfo, string postData, string url, string op = null, string attach = null)
		{
			// Same single retry, but only the silent login is attempted, so no window is involved.
			JsonResponse jr = PostDataAddToken(postData, url, op);
			if (!jr.success && jr.IsTokenNull)
			{
				AutoLogin(productName, versionInfo, attach);
				jr = PostDataAddToken(postData, url, op);
			}
			return jr;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
        public static JsonResponse PostDataDecryptAndAutoLogin(ContentControl window, ProductName productName, string versionInfo, string postData, string url, string op = null, string attach = null)
		{
			JsonResponse jr = PostDataDecryptAddToken(postData, url, op);
			// Decrypting counterpart of the windowed wrapper; it also accepts a null reply and
			// returns it unchanged.
			if (jr != null && !jr.success && jr.IsTokenNull)
			{
				AutoLogin(window, productName, versionInfo, attach);
				jr = PostDataDecryptAddToken(postData, url, op);
			}
			return jr;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
        public static JsonResponse PostDataDecryptAndAutoLogin(ProductName productName, string versionInfo, string postData, string url, string op = null, string attach = null)
		{
			// Decrypting counterpart without a window; only the silent login is tried.
			JsonResponse jr = PostDataDecryptAddToken(postData, url, op);
			if (!jr.success && jr.IsTokenNull)
			{
				AutoLogin(productName, versionInfo, attach);
				jr = PostDataDecryptAddToken(postData, url, op);
			}
			return jr;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
        public static JsonResponse PostDataAddToken(string postData, string url, string op = null)
		{
			// Appends tokenId as the first field of an empty form or after the others, e.g.
			// email=a becomes email=a&tokenId=<encoded token>. Without a token the form goes out
			// unchanged.
			if (!string.IsNullOrWhiteSpace(ClientContext.TokenID))
			{
				if (string.IsNullOrWhiteSpace(postData))
					postData = "tokenId=" + HttpUtility.UrlEncode(ClientContext.TokenID);
				else
					postData = postData + "&tokenId=" + HttpUtility.UrlEncode(ClientContext.TokenID);
			}
			return PostData(postData,url, op);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
        public static JsonResponse PostData(string postData, string url, string op = null)
        {
            // Every exception, whether all retries failed or the text is not valid JSON, becomes
            // an unsuccessful JsonResponse carrying the message, so callers test success instead
            // of catching.
            try
            {
                string s = PostDataReturnString(postData, url, op);

                JsonResponse jr = JsonConvert.DeserializeObject<JsonResponse>(s);
                return jr;
            }
            catch (Exception e)
            {
                return new JsonResponse() { success = false, message = e.Message };
            }

        }
		[MethodImpl(MethodImplOptions.NoInlining)]
        public static JsonResponse PostDataDecryptAddToken(string postData, string url, string op = null)
        {
			// Same token appending as PostDataAddToken, ahead of the decrypting post.
			if (!string.IsNullOrWhiteSpace(ClientContext.TokenID))
			{
				if (string.IsNullOrWhiteSpace(postData))
					postData = "tokenId=" + HttpUtility.UrlEncode(ClientContext.TokenID);
				else
					postData = postData + "&tokenId=" + HttpUtility.UrlEncode(ClientContext.TokenID);
			}
            return PostDataDecrypt(postData, url, op);
        }
		[MethodImpl(MethodImplOptions.NoInlining)]
        public static JsonResponse PostDataDecrypt(string postData, string url, string op = null)
        {
            // The whole reply is decrypted with the private key and then parsed; Decrypt already
            // turns its own failures into an unsuccessful response, and this catch does the same
            // for transport failures.
            try
            {
                string s = PostDataReturnString(postData, url, op);
                JsonResponse jr = Decrypt(s);
                return jr;
            }
            catch (Exception e)
            {
                return new JsonResponse() { success = false, message = e.Message };
            }

        }
		/// <summary>
		/// Central HTTP post: a UTF-8 form body, a fixed user agent and content length,
		/// ?op=&lt;op&gt; appended when an operation is given, and the reply decoded as UTF-8. Each
		/// attempt uses a new WebClientEx with the shared cookies and a 30-second timeout; after
		/// each failure it sleeps 100 ms, and after maxRetryCount failures it throws the last
		/// exception. With 3 attempts the worst case is about three timeouts plus 300 ms of sleep.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public static string PostDataReturnString(string postData, string url, string op = null)
        {
            // Initialised so the final throw has an object even if the loop body never runs; with
            // maxRetryCount of at least 1 it is always replaced by the last real failure.
            Exception exception = new Exception();
            int i = 0;
            while (i < maxRetryCount)
            {
                try
                {
                    byte[] bytes = System.Text.Encoding.UTF8.GetBytes(postData);
                    using (WebClientEx wb = new WebClientEx(cookies, 30000))
                    {
                        wb.Headers.Add("user-agent", "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705;)");
                        wb.Headers.Add("Content-Length", bytes.Length.ToString());
                        string requestUrl = url;
                        // A blank op posts to url as is; otherwise url with op GetUser becomes
                        // url?op=GetUser, which assumes url carries no query string of its own.
                        if (!string.IsNullOrWhiteSpace(op))
                            requestUrl = url + "?op=" + op;
                        byte[] responseArray = wb.UploadData(requestUrl, "POST", bytes);
                        return Encoding.GetEncoding(65001).GetString(responseArray);
                    }
                }
                catch (Exception e)
                {
                    exception = e;
                    i++;
                    System.Threading.Thread.Sleep(100);//重试延时100毫秒
                }
            }
            throw exception;
        }
		
		[MethodImpl(MethodImplOptions.NoInlining)]
        public static bool PasswordValide(string password)
        {
            // Accepts 6 to 20 characters, each an ASCII letter or digit, one of the listed
            // punctuation marks, or a CJK ideograph from U+4E00 to U+9FA5. For example abc12 fails
            // on length, and abc 123 fails because a space is not in the set.
            string pattern = @"^([0-9a-zA-Z\^\$\.\|\?\*\+\(\)~!@#%&_=:;'""/<>{}\[\]\\/-]|[\u4e00-\u9fa5]){6,20}$";
            Regex regex = new Regex(pattern, RegexOptions.Multiline | RegexOptions.IgnorePatternWhitespace);
            return regex.IsMatch(password);
        }
		
		[MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsEmail(string email)
        {
            // A trailing dot is rejected before the regex runs; a null email throws here.
            if(email.EndsWith(".")) return false;
            string sPattern = @"^([\w-\.]+)@([-]?[-0-9a-z]+[-]?\.)+[a-z\-]{1,}$";   //正则表达式 
            Regex rer = new Regex(sPattern);
            Match m = rer.Match(email);
            return m.Success;
        }
		[MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Is64BitOperatingSystem()
        {
            // Reports the operating system, not the process: a 32-bit process on 64-bit Windows
            // gets true, so the installers fetch x64 packages there.
            return Environment.Is64BitOperatingSystem;
        }
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsACEInstalled()
		{
			// Only the presence of the Click-to-Run ACE DAO key counts; it is looked up in the
			// registry view that matches the OS bitness.
			RegistryKey rkLocalMachine = LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Office\ClickToRun\REGISTRY\MACHINE\Software\Microsoft\Shared Tools\ACE DAO");
			return rkLocalMachine != null;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsVCInstalled()
		{
			// Presence of the 14.0 RuntimeMinimum servicing key counts as installed; none of its
			// values are read.
			RegistryKey rkLocalMachine = LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\DevDiv\VC\Servicing\14.0\RuntimeMinimum");
			return rkLocalMachine != null;
		}
        /// <summary>
        /// Opens HKLM in the 64-bit view on 64-bit Windows, so a 32-bit process is not redirected
        /// to the WOW6432Node branch, and in the 32-bit view otherwise. Each read opens a new
        /// base-key handle.
        /// </summary>
        public static RegistryKey LocalMachine
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
            {
                RegistryKey rkLocalMachine;
                if (Environment.Is64BitOperatingSystem)
                {
                    rkLocalMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                }
                else
                {
                    rkLocalMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                }
                return rkLocalMachine;
            }
		}
		/// <summary>
		/// 解密字符串
		/// </summary>
		/// <param name="strEncryptCode">加密的字符串</param>
		/// <returns>原先的明文字符串</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static JsonResponse Decrypt(string strEncryptCode)
		{
			// Decrypts with key size 512 and the private key, then parses the plaintext as a
			// JsonResponse; a failure in either step becomes an unsuccessful response with the
			// error message, so no exception leaves this method.
			try
			{
				Pellatix_RSA r = new Pellatix_RSA();
				string data = r.DecryptString(strEncryptCode, 512, primarykey);
				return JsonConvert.DeserializeObject<JsonResponse>(data);
			}
			catch (Exception e)
			{
				return new JsonResponse() { success = false, message = e.Message }; 
			}

		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string DecryptReturnString(string strEncryptCode)
		{
			try
			{
				// Same decryption without parsing; any failure gives null, which GetTicket and
				// GetServerTime pass on.
				Pellatix_RSA r = new Pellatix_RSA();
				return r.DecryptString(strEncryptCode, 512, primarykey);
			}
			catch
			{
				return null;
			}

		}
		/// <summary>
		/// 加密字符串
		/// </summary>
		/// <param name="str">要加密的字符串</param>
		/// <returns>加密后的字符串</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string Encrypt(string str)
		{
			// Encrypts with the public key at the same key size; exceptions are not caught here
			// and reach the calling service method.
			Pellatix_RSA r = new Pellatix_RSA();
			return r.EncryptString(str, 512, publicKey);
			
		}
		/// <summary>
		/// To the temp file path.
		/// </summary>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetTempFilePath(string extension)
		{
			// GetTempFileName already returns a full path in the temp folder, and Path.Combine
			// returns its second argument when that is rooted, so the result is that same file.
			return Path.Combine(Path.GetTempPath(), GetTempFileName(extension));
		}
		/// <summary>
		///     重命名临时文件并返回带扩展名的文件
		/// </summary>
		/// <returns>带扩展名的临时文件路径</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetTempFileName(string extension)
		{
			// Path.GetTempFileName creates an empty .tmp file; the loop keeps drawing names until
			// the extension-changed name is free, then the created file is renamed to it, e.g.
			// tmp3A1.tmp with shp becomes tmp3A1.shp.
			var defaultTempFile = Path.GetTempFileName();
			var tempFile = Path.ChangeExtension(defaultTempFile, extension);
			while (File.Exists(tempFile))
			{
				defaultTempFile = Path.GetTempFileName();
				tempFile = Path.ChangeExtension(defaultTempFile, extension);
			}
			File.Move(defaultTempFile, tempFile);
			return tempFile;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetTempFileName(string prefix, string extension)
        {
            // Passes a null directory, so the system temp folder is used.
            return GetTempFileName(prefix, extension, null);
        }
		[MethodImpl(MethodImplOptions.NoInlining)]
        internal static string GetTempFileName(string prefix, string extension, string directory)
        {
            string outPath = string.Empty;

            // A null or empty directory means the system temp folder; a directory that does not
            // exist yet is created first.
            if (string.IsNullOrEmpty(directory))
            {
                directory = System.IO.Path.GetTempPath();
            }

            if (!System.IO.Directory.Exists(directory))
            {
                System.IO.Directory.CreateDirectory(directory);
            }

            // The name is prefix, a new GUID and the extension joined without separators, so the
            // extension must carry its own dot: prefix a and .txt give a<guid>.txt.
            outPath = prefix + System.Guid.NewGuid().ToString() + extension;
            outPath = System.IO.Path.Combine(directory, outPath);
            // The file is created empty and closed at once, so the name is taken on disk before it
            // is returned.
            FileStream fs = new System.IO.FileInfo(outPath).Create();
            fs.Close();
            return outPath;
        }
		/// <summary>
		/// originalText:原始字符串
		/// bytesAfterCut：截断后的最大字符字节数
		/// </summary>
		/// <param name="originalText"></param>
		/// <param name="bytesAfterCut"></param>
		/// <returns>返回截取后的字符串</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetOptimizedText(string originalText, int bytesAfterCut)
		{

			// Lengths are measured in bytes of Encoding.Default, the system code page, where
			// double-byte characters count twice; text that already fits is returned unchanged,
			// without dots.
			string newText = originalText;
			//原始字符串字节数组
			byte[] origingalTextBytes = Encoding.Default.GetBytes(originalText);
			// The search starts at bytesAfterCut/2 characters because that many fit even if every
			// character took two bytes, and ends at bytesAfterCut because more characters than
			// bytes can never fit; both bounds are clamped to the text length.
			if (origingalTextBytes.Length > bytesAfterCut)
			{
				//字符串的最小下标
				int minIndex = bytesAfterCut / 2;
				//字符串的最大下标
				int maxIndex = bytesAfterCut;

				//判断是否超过最大下标
				minIndex = minIndex > originalText.Length ? originalText.Length : minIndex;
				maxIndex = maxIndex > originalText.Length ? originalText.Length : maxIndex;

				//利用二分查找法得到截断处的字符位置
				while (minIndex < maxIndex - 1)
				{
					// Halving keeps minIndex at a prefix that fits and lowers maxIndex to prefixes
					// that overflow, until the two are adjacent. For abcdefghijkl and a limit of
					// 10 the range starts at 5 and 10; mids 7, 8 and 9 each fit, so it stops at 9
					// and 10.
					int mid = (minIndex + maxIndex) / 2;
					if (Encoding.Default.GetBytes(originalText.Substring(0, mid)).Length > bytesAfterCut)
					{
						maxIndex = mid;
					}
					else
					{
						minIndex = mid;
					}
				}

				//利用改进的二分查找法返回的字符位置获取截取后的字符串
				byte[] newTextBytes = Encoding.Default.GetBytes(originalText.Substring(0, maxIndex));

				//判断是否为切割了宽字符，如果是则取到宽字符前一位，如果不是则正常截取字符串
				if (newTextBytes.Length == bytesAfterCut)
				{
					// maxIndex itself is never tested inside the loop, so it is used only when its
					// prefix is exactly bytesAfterCut bytes; in the example the first 10
					// characters take 10 bytes and give abcdefghij... . The dots are added on top,
					// so the result can be three characters longer than the byte limit.
					newText = originalText.Substring(0, maxIndex) + "...";
				}
				else
				{
					// Otherwise the maxIndex prefix overflows, for instance by ending inside a
					// double-byte character, and the last prefix known to fit is used.
					newText = originalText.Substring(0, minIndex) + "...";
				}

			}
			return newText;
		}
		//根据字符串生成图片格式二维码
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static BitmapImage GeneratorQRCode(string txt)
		{
			// Encodes the text as UTF-8 with error-correction level H, the highest, into a
			// 260-by-260 pixel image with no margin around the symbol, then converts it for WPF.
			var writer = new ZXing.BarcodeWriter
			{
				Format = ZXing.BarcodeFormat.QR_CODE,
				Options = { Hints = { { EncodeHintType.CHARACTER_SET, "UTF-8" }, { EncodeHintType.ERROR_CORRECTION, ErrorCorrectionLevel.H } } }
			};
			int size = 260;
			writer.Options.Height = size;
			writer.Options.Width = size;
			writer.Options.Margin = 0;
			BitMatrix bm = writer.Encode(txt);
			Bitmap bit = writer.Write(bm);
			return BitmapToBitmapImage(bit);
		}

		//Bitmap转BitmapImage
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static BitmapImage BitmapToBitmapImage(Bitmap bitmap)
		{
			// Round-trips through PNG in memory; CacheOption OnLoad makes EndInit decode the whole
			// stream, so the stream can be disposed when the using block ends, and Freeze lets the
			// image be used from other threads.
			using (MemoryStream ms = new MemoryStream())
			{
				bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
				ms.Position = 0;
				BitmapImage image = new BitmapImage();
				image.BeginInit();
				image.CacheOption = BitmapCacheOption.OnLoad;
				image.StreamSource = ms;
				image.EndInit();
				image.Freeze();
				return image;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string DownloadTemplateFile(string ext = null)
		{
			System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();
			sfd.FileName = "Template1";//设置不含后缀的名称
			sfd.Filter = "xls (*.xls)|*.xls|txt (*.txt)|*.txt|csv (*.csv)|*.csv|DAT (*.dat)|*.dat";
			// The written template follows the chosen file's extension, lower-cased, so a name
			// with an extension outside the four writes nothing yet still returns the path.
			// Cancelling the dialog returns null.
			if (sfd.ShowDialog() == DialogResult.OK)
			{
				string fileName = sfd.FileName;
				string extension = Path.GetExtension(fileName).ToLower();
				switch (extension)
				{
					case ".xls":
						using (FileStream fsSave = new FileStream(fileName, FileMode.Create))
						{
							// .xls and .dat are written as raw resource bytes, while the .txt and
							// .csv text is written in the system code page.
							fsSave.Write(VeldaVia.Client.Common.Resource.ExcelFile, 0, VeldaVia.Client.Common.Resource.ExcelFile.Length);
							fsSave.Close();
						}
						break;
					case ".txt":
						using (StreamWriter sw = new StreamWriter(fileName, false, Encoding.Default))
						{
							sw.Write(VeldaVia.Client.Common.Resource.TxtFile);
							sw.Close();
						}
						break;
					case ".csv":
						using (StreamWriter sw = new StreamWriter(fileName, false, Encoding.Default))
						{
							sw.Write(VeldaVia.Client.Common.Resource.CsvFile);
							sw.Close();
						}
						break;
					case ".dat":
						using (FileStream fsSave = new FileStream(fileName, FileMode.Create))
						{
							fsSave.Write(VeldaVia.Client.Common.Resource.DatFile, 0, VeldaVia.Client.Common.Resource.DatFile.Length);
							fsSave.Close();
						}
						break;
				}

				return fileName;
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string ViewFolder(string fileOrDirPath)
		{
			string dir = string.Empty;
			if (System.IO.File.Exists(fileOrDirPath))
			{
				dir = new System.IO.FileInfo(fileOrDirPath).Directory.FullName;
				// For a file, Explorer opens its folder with the file selected, and the returned
				// value is the folder, not the file.
				Process.Start("explorer.exe", string.Format("/select,{0}", fileOrDirPath));//file path+filename /select,
			}
			else if (Directory.Exists(fileOrDirPath))
			{
				dir = fileOrDirPath;
				// A directory opens through the shell and is returned as given; a path that is
				// neither returns an empty string and opens nothing.
				Process.Start(dir);
			}
			return dir;
		}
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetProvinceCachePath(string provinceName)
        {
            // Created on first use so callers can write the cached JSON straight into it.
            string provinceCachePath = Path.Combine(ClientContext.CachePath, provinceName);
            if (!Directory.Exists(provinceCachePath))
                Directory.CreateDirectory(provinceCachePath);
            return provinceCachePath;
        }
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void DownloadProvinceJsonFile()
		{
			// Downloads a zip of province data, extracts it into a new GUID-named folder under the
			// cache path and moves province.json to ClientContext.ProvinceJsonFile. Any failure
			// waits 100 ms, rotates the download URLs and calls this method again; the counter
			// allows five such retries, and the sixth failure resets it and rethrows, so at most
			// six attempts are made.
			try
			{
				StringBuilder requestData = new StringBuilder();
				//获取票证,操作对象
				string ticket = GetDownloadTicket();
				requestData.Append("ticket=" + System.Web.HttpUtility.UrlEncode(ticket));
				byte[] bytes = Encoding.UTF8.GetBytes(requestData.ToString());
				string requestUrl = ClientContext.DownloadDataURL;
				string op = "DownloadProvinceJsonFile";
				using (WebClientEx wb = new WebClientEx(cookies, 30000))
				{
					wb.Headers.Add("user-agent", "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705;)");
					wb.Headers.Add("Content-Length", bytes.Length.ToString());
					if (!string.IsNullOrWhiteSpace(op))
						requestUrl = requestUrl + "?op=" + op;
					byte[] responseArray = wb.UploadData(requestUrl, "POST", bytes);

					MemoryStream ms = new MemoryStream(responseArray);
					FastZip fastZip = new FastZip();
					string tempDir = Path.Combine(ClientContext.CachePath, System.Guid.NewGuid().ToString());
					// The reply bytes are read as a zip archive straight from memory.
					fastZip.ExtractZip(ms, tempDir, FastZip.Overwrite.Always, null, null, null, true, true);
					string provinceFile = Path.Combine(tempDir, "province.json");
					if (File.Exists(provinceFile))
					{
						// File.Move requires the target to be absent; GetProvinces calls this only
						// when that file does not exist.
						File.Move(provinceFile, ClientContext.ProvinceJsonFile);
						if (Directory.Exists(tempDir))
							Directory.Delete(tempDir, true);
					}
				}
				downloadProvinceJsonFileRetryNum = 0;
			}
			catch (Exception ex)
			{
				if (downloadProvinceJsonFileRetryNum < 5)
				{
					downloadProvinceJsonFileRetryNum++;
					Thread.Sleep(100);//重试延时100毫秒
					SwitchDownloadUrl();

					// The recursive call runs inside this catch, so its eventual rethrow passes
					// out through every enclosing call.
					DownloadProvinceJsonFile();
				}
				else
				{
					downloadProvinceJsonFileRetryNum = 0;
					// Reset before rethrowing so the next call starts a fresh count.
					throw ex;
				}
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static List<Province> GetProvinces(Province province = null, bool isReturnGeometry = true)
		{
			// Without a province and with geometry it reads BaseMap.JSON from the JSON home, then
			// the province file, downloading that file first when absent; with a province it reads
			// that province's cached JSON. Non-blank local text is returned directly. Otherwise it
			// asks the download service, caches results that carry geometry, and returns an empty
			// list once exceptions use up the three attempts.
			string jsonText = string.Empty;
			// With no province and isReturnGeometry false, no local file is read and the service
			// is always asked.
			if (province == null)
			{
				if (isReturnGeometry)
				{
					if (System.IO.File.Exists(ClientContext.JSONHOME + "BaseMap.JSON"))
					{
						try
						{
							jsonText = System.IO.File.ReadAllText(ClientContext.JSONHOME + "BaseMap.JSON");
						}
						catch
						{
						}
					}
					// The province file is used only when BaseMap.JSON is absent, unreadable or
					// blank.
					if(string.IsNullOrWhiteSpace(jsonText))
					{
						if (!File.Exists(ClientContext.ProvinceJsonFile))
						{
							try
							{
								// Download failures are swallowed; the read below then finds no
								// file and the service is asked instead.
								DownloadProvinceJsonFile();
							}
							catch
							{
							}
						}

						if (System.IO.File.Exists(ClientContext.ProvinceJsonFile))
						{
							try
							{
								jsonText = System.IO.File.ReadAllText(ClientContext.ProvinceJsonFile);
							}
							catch
							{
							}
						}
					}
					
				}
			}
			else
			{
				try
				{
					string jsonFile = System.IO.Path.Combine(GetProvinceCachePath(province.Name), province.Name + ".json");
					if (System.IO.File.Exists(jsonFile))
						jsonText = System.IO.File.ReadAllText(jsonFile);
				}
				catch
				{
				}
			}

			// Cached text is not validated, so malformed JSON throws from here instead of falling
			// back to the service.
			if (!string.IsNullOrWhiteSpace(jsonText))
				return JsonConvert.DeserializeObject<List<Province>>(jsonText);

			int i = 0;
			while (i < maxRetryCount)
			{
				try
				{
					StringBuilder requestData = new StringBuilder();
					//获取票证,操作对象
					string ticket = GetDownloadTicket();
					requestData.Append("ticket=" + System.Web.HttpUtility.UrlEncode(ticket));
					if (province != null)
						requestData.Append("&province=" + System.Web.HttpUtility.UrlEncode(province.Name));
					if (!isReturnGeometry)
						requestData.Append("&isReturnGeometry=false");
					//请求返回数据字符串
					string responseText = PostDataReturnString(requestData.ToString(), ClientContext.DownloadDataURL, "GetProvinces");
					JsonResponse jr = JsonConvert.DeserializeObject<JsonResponse>(responseText);
					if (jr != null && jr.success)
					{
						jsonText = jr.data.ToString();
						// Only geometry-bearing results are written to the cache, so a later
						// geometry request never reads an attribute-only list from disk.
						if (!string.IsNullOrWhiteSpace(jsonText) & isReturnGeometry)
						{
							if (province == null)
							{
								try
								{
									System.IO.File.WriteAllText(ClientContext.ProvinceJsonFile, jsonText);
								}
								catch
								{
								}

							}
							else
							{
								try
								{
									string jsonFile = System.IO.Path.Combine(GetProvinceCachePath(province.Name), province.Name + ".json");
									System.IO.File.WriteAllText(jsonFile, jsonText);
								}
								catch
								{
								}
							}
						}
						// The list is parsed from the text just received, not re-read from the
						// cache file.
						return JsonConvert.DeserializeObject<List<Province>>(jsonText);
					}
				}
				catch (Exception)
				{
					i++;
					Thread.Sleep(100);//重试延时100毫秒
					SwitchDownloadUrl();
				}
			}
			return new List<Province>();
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
        public static List<City> GetCities(Province province, City city = null, bool isReturnGeometry = true)
        {
            // The list of a whole province's cities is cached directly under the cache path as
            // <province>.json, while a single city is cached as <city>.json inside the province's
            // own folder.
            string jsonFile = System.IO.Path.Combine(ClientContext.CachePath, province.Name + ".json" );
            string jsonText = string.Empty;
            // Same rule as GetProvinces: a whole-province request without geometry skips the
            // cache.
            if (city == null)
            {
                if (isReturnGeometry)
                {
                   
                    if (System.IO.File.Exists(jsonFile))
                    {
                        
                        try
                        {
                            jsonText = System.IO.File.ReadAllText(jsonFile);
                        }
                        catch
                        {
                        }
                    }
                }
            }
            else
            {
                try
                {
                    string provinceJsonFile = System.IO.Path.Combine(GetProvinceCachePath(province.Name), city.Name + ".json");
                    if (System.IO.File.Exists(provinceJsonFile))
                        jsonText = System.IO.File.ReadAllText(provinceJsonFile);
                }
                catch
                {
                }
            }

            if (!string.IsNullOrWhiteSpace(jsonText)) 
			{
                return JsonConvert.DeserializeObject<List<City>>(jsonText);
			}
             int i = 0;
			while (i < maxRetryCount)
			{
				try
				{
					StringBuilder requestData = new StringBuilder();
					//获取票证,操作对象
					string ticket = GetDownloadTicket();
					requestData.Append("ticket=" + System.Web.HttpUtility.UrlEncode(ticket));
					requestData.Append("&province=" + System.Web.HttpUtility.UrlEncode(province.Name));
					if (city != null)
						requestData.Append("&city=" + System.Web.HttpUtility.UrlEncode(city.Name));
					if (!isReturnGeometry)
						requestData.Append("&isReturnGeometry=false");

					//请求返回数据字符串
					string responseText = PostDataReturnString(requestData.ToString(), ClientContext.DownloadDataURL, "GetCities");//系统级别
					JsonResponse jr = JsonConvert.DeserializeObject<JsonResponse>(responseText);
					if (jr != null && jr.success)
					{
						jsonText = jr.data.ToString();
						// As in GetProvinces, only geometry-bearing results are cached, each to
						// the file that the read above would look for.
						if (!string.IsNullOrWhiteSpace(jsonText) & isReturnGeometry)
						{
							if (city == null)
							{
								try
								{
									System.IO.File.WriteAllText(jsonFile, jsonText);
								}
								catch
								{
								}
							}
							else
							{
								try
								{
									string provinceJsonFile = System.IO.Path.Combine(GetProvinceCachePath(province.Name), city.Name + ".json");
									System.IO.File.WriteAllText(provinceJsonFile, jsonText);
								}
								catch
								{
								}
							}
						}
						return JsonConvert.DeserializeObject<List<City>>(jsonText);
					}
				}
				catch (Exception)
				{
					i++;
					Thread.Sleep(100);//重试延时100毫秒
					SwitchDownloadUrl();
				}
			}
			return new List<City>();
        }
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static List<Piecearea> GetPieceareas(Province province, City city, Piecearea piecearea = null, bool isReturnGeometry = true)
		{
			// No local cache: each attempt fetches a ticket and asks for the districts of one
			// city, or for a single district when piecearea is given; three exceptions give an
			// empty list.
			int i = 0;
			while (i < maxRetryCount)
			{
				try
				{
					StringBuilder requestData = new StringBuilder();
					//获取票证,操作对象
					string ticket = GetDownloadTicket();
					requestData.Append("ticket=" + System.Web.HttpUtility.UrlEncode(ticket));
					requestData.Append("&province=" + System.Web.HttpUtility.UrlEncode(province.Name));
					requestData.Append("&city=" + System.Web.HttpUtility.UrlEncode(city.Name));
					if (piecearea != null)
						requestData.Append("&piecearea=" + System.Web.HttpUtility.UrlEncode(piecearea.Name));
					if (!isReturnGeometry)
						requestData.Append("&isReturnGeometry=false");

					//请求返回数据字符串
					string responseText = PostDataReturnString(requestData.ToString(), ClientContext.DownloadDataURL, "GetPieceareas");//系统级别
					JsonResponse jr = JsonConvert.DeserializeObject<JsonResponse>(responseText);
					if (jr != null && jr.success)
					{
						string jsonText = jr.data.ToString();
						return JsonConvert.DeserializeObject<List<Piecearea>>(jsonText);
					}
				}
				catch (Exception)
				{
					i++;
					Thread.Sleep(100);//重试延时100毫秒
					SwitchDownloadUrl();
				}
			}
			return new List<Piecearea>();
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static List<Town> GetTowns(string province, Piecearea piecearea, Town town = null, bool isReturnGeometry = true)
		{
			// Unlike the other region queries the province is plain text here, and districts and
			// towns are identified by code prefixes rather than names.
			int i = 0;
			while (i < maxRetryCount)
			{
				try
				{
					StringBuilder requestData = new StringBuilder();
					//获取票证,操作对象
					string ticket = GetDownloadTicket();
					requestData.Append("ticket=" + System.Web.HttpUtility.UrlEncode(ticket));
					requestData.Append("&province=" + System.Web.HttpUtility.UrlEncode(province));
					// The district goes out as the first six characters of its code and a town as
					// the first nine of its code; a shorter code makes Substring throw, which
					// counts as a failed attempt. For a 12-digit district code only its six-digit
					// prefix is sent.
					requestData.Append("&piecearea=" + System.Web.HttpUtility.UrlEncode(piecearea.Code.Substring(0, 6)));
					if (town != null)
						requestData.Append("&town=" + System.Web.HttpUtility.UrlEncode(town.code.Substring(0, 9)));
					if (!isReturnGeometry)
						requestData.Append("&isReturnGeometry=false");

					//请求返回数据字符串
					string responseText = PostDataReturnString(requestData.ToString(), ClientContext.DownloadDataURL, "GetTowns");//系统级别
					var jr = JsonConvert.DeserializeObject<JsonResponse>(responseText);
					if (jr != null && jr.success)
					{
						string jsonText = jr.data.ToString();
						return JsonConvert.DeserializeObject<List<Town>>(jsonText);
					}
				}
				catch (Exception)
				{
					i++;
					Thread.Sleep(100);//重试延时100毫秒
					SwitchDownloadUrl();
				}
			}
			return new List<Town>();
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static List<string> GetDownloadUrls()
		{
			StringBuilder requestData = new StringBuilder();
			// A single post without ticket, token or retries; null on failure.
			JsonResponse jr = PostData(requestData.ToString(), ClientContext.RemoteUrl, "GetDownloadUrls");
			if (jr != null && jr.success)
			{
				string responseText = jr.data.ToString();
				return JsonConvert.DeserializeObject<List<string>>(responseText);
			}
			return null;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void SwitchDownloadUrl()
		{
			// Rotates right by one, moving the last URL to the front: [a, b, c] becomes [c, a, b].
			// Lists with one entry or none are left alone.
			if (ClientContext.DownloadUrls != null && ClientContext.DownloadUrls.Count > 1)
			{
				List<string> urlList = new List<string>();
				urlList.Add(ClientContext.DownloadUrls[ClientContext.DownloadUrls.Count - 1]);
				for (int i = 0; i < ClientContext.DownloadUrls.Count - 1; i++)
				{
					urlList.Add(ClientContext.DownloadUrls[i]);
				}
				// A new list is assigned rather than the existing one being changed in place.
				ClientContext.DownloadUrls = urlList;
			}
			// DownloadUrl is cleared in every case, including when no rotation happened.
			ClientContext.DownloadUrl = string.Empty;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static VeldaVia.IO.FeatureLayerCollection GetRoads(ProductName productName, Province province, City city = null, Piecearea piecearea = null, bool isSampleData = false)
		{
			// Each of these wrappers passes one word as both the shapefile base name and the
			// service operation.
			return GetVectors("road", "road", productName, province, city, piecearea, isSampleData);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static VeldaVia.IO.FeatureLayerCollection GetWaterways(ProductName productName, Province province, City city = null, Piecearea piecearea = null, bool isSampleData = false)
		{
			return GetVectors("waterway", "waterway", productName, province, city, piecearea, isSampleData);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static VeldaVia.IO.FeatureLayerCollection GetWaters(ProductName productName, Province province, City city = null, Piecearea piecearea = null, bool isSampleData = false)
		{
			return GetVectors("water", "water", productName, province, city, piecearea, isSampleData);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static VeldaVia.IO.FeatureLayerCollection GetRailways(ProductName productName, Province province, City city = null, Piecearea piecearea = null, bool isSampleData = false)
		{
			return GetVectors("railway", "railway", productName, province, city, piecearea, isSampleData);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static VeldaVia.IO.FeatureLayerCollection GetLanduses(ProductName productName, Province province, City city = null, Piecearea piecearea = null, bool isSampleData = false)
		{
			return GetVectors("landuse", "landuse", productName, province, city, piecearea, isSampleData);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static VeldaVia.IO.FeatureLayerCollection GetTrafficPoints(ProductName productName, Province province, City city = null, Piecearea piecearea = null, bool isSampleData = false)
		{
			return GetVectors("trafficpoint", "trafficpoint", productName, province, city, piecearea, isSampleData);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static VeldaVia.IO.FeatureLayerCollection GetTrafficPolygons(ProductName productName, Province province, City city = null, Piecearea piecearea = null, bool isSampleData = false)
		{
			return GetVectors("trafficpolygon", "trafficpolygon", productName, province, city, piecearea, isSampleData);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static VeldaVia.IO.FeatureLayerCollection GetTransportPoints(ProductName productName, Province province, City city = null, Piecearea piecearea = null, bool isSampleData = false)
		{
			return GetVectors("transportpoint", "transportpoint", productName, province, city, piecearea, isSampleData);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static VeldaVia.IO.FeatureLayerCollection GetTransportPolygons(ProductName productName, Province province, City city = null, Piecearea piecearea = null, bool isSampleData = false)
		{
			return GetVectors("transportpolygon", "transportpolygon", productName, province, city, piecearea, isSampleData);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static VeldaVia.IO.FeatureLayerCollection GetVectors(string vectorName, string op, ProductName productName, Province province, City city = null, Piecearea piecearea = null, bool isSampleData = false)
		{
			// Each attempt fetches a ticket and the current user, posts the area and the sample
			// flag, and receives a password-protected zip that is extracted to a new temporary
			// folder and read as a shapefile. After three failed attempts null is returned.
			int i = 0;
			while (i < maxRetryCount)
			{
				try
				{
					StringBuilder requestData = new StringBuilder();
					//获取票证,操作对象
					string ticket = GetDownloadTicket();
					// Without a token GetUser returns null and the next line throws, which uses up
					// an attempt.
					UserModel user = GetUser();
					requestData.Append("ticket=" + System.Web.HttpUtility.UrlEncode(ticket));
					requestData.Append("&email=" + user.Email);
					requestData.Append("&productName=" + System.Web.HttpUtility.UrlEncode(productName.ToString()));
					requestData.Append("&province=" + System.Web.HttpUtility.UrlEncode(province.Name));
					if (city != null)
						requestData.Append("&city=" + System.Web.HttpUtility.UrlEncode(city.Name));
					if (piecearea != null)
						requestData.Append("&piecearea=" + System.Web.HttpUtility.UrlEncode(piecearea.Name));
					requestData.Append("&isSampleData=" + System.Web.HttpUtility.UrlEncode(isSampleData.ToString()));
					// Posted with WebClientEx directly rather than through PostDataReturnString
					// because the reply is binary zip data, which that method would decode as
					// UTF-8 text.
					byte[] bytes = Encoding.UTF8.GetBytes(requestData.ToString());
					string requestUrl = ClientContext.DownloadDataURL;

					using (WebClientEx wb = new WebClientEx(cookies, 30000))
					{
						wb.Headers.Add("user-agent", "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705;)");
						wb.Headers.Add("Content-Length", bytes.Length.ToString());
						if (!string.IsNullOrWhiteSpace(op))
							requestUrl = requestUrl + "?op=" + op;
						byte[] responseArray = wb.UploadData(requestUrl, "POST", bytes);

						MemoryStream ms = new MemoryStream(responseArray);
						FastZip fastZip = new FastZip();
						fastZip.Password = "<ZIP_PASSWORD>";
						string tempDir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString());
						fastZip.ExtractZip(ms, tempDir, FastZip.Overwrite.Always, null, null, null, true, true);
						SHPFormatModel format = new SHPFormatModel();
						// The shapefile name is the most specific area name given, then the layer
						// word, with _Sample for sample data: district D1 and road give
						// D1road.SHP, or D1road_Sample.SHP for sample data.
						string shapefile = vectorName + ".SHP";
						if (isSampleData)
							shapefile = vectorName + "_Sample.SHP";
						if (piecearea != null)
							shapefile = piecearea.Name + shapefile;
						else if (city != null)
							shapefile = city.Name + shapefile;
						else if (province != null)
							shapefile = province.Name + shapefile;
						// The temporary folder is removed only after Read returns; if Read throws,
						// the folder stays and the attempt counts as failed.
						var datas = format.Read(new string[] { System.IO.Path.Combine(tempDir, shapefile) });
						if (System.IO.Directory.Exists(tempDir))
							System.IO.Directory.Delete(tempDir, true);
						return datas;
					}
				}
				catch (Exception)
				{
					i++;
					Thread.Sleep(100);//重试延时100毫秒
					SwitchDownloadUrl();
				}
			}
			return null;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static VeldaVia.IO.FeatureLayerCollection GetBuildings(ProductName productName, Province province, City city, Piecearea piecearea, bool isSampleData = false)
		{
			// Buildings use the same download as the other layers; here city and district have no
			// default, though GetVectors accepts null for both.
			return GetVectors("building", "building", productName, province, city, piecearea, isSampleData);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static int GetBuildingCount(ProductName productName, Province province, City city, Piecearea piecearea)
		{
			// Returns the building count for one district; province, city and district are all
			// required. A successful reply with non-numeric data gives 0, since TryParse writes 0
			// on failure.
			int i = 0;
			int count = 0;
			while (i < maxRetryCount)
			{
				try
				{
					StringBuilder requestData = new StringBuilder();
					//获取票证,操作对象
					string ticket = GetDownloadTicket();
					requestData.Append("ticket=" + System.Web.HttpUtility.UrlEncode(ticket));
					requestData.Append("&productName=" + System.Web.HttpUtility.UrlEncode(productName.ToString()));
					requestData.Append("&province=" + System.Web.HttpUtility.UrlEncode(province.Name));
					requestData.Append("&city=" + System.Web.HttpUtility.UrlEncode(city.Name));
					requestData.Append("&piecearea=" + System.Web.HttpUtility.UrlEncode(piecearea.Name));
					//请求返回数据字符串
					string responseText = PostDataReturnString(requestData.ToString(), ClientContext.DownloadDataURL, "GetBuildingCount");//系统级别
					JsonResponse jr = JsonConvert.DeserializeObject<JsonResponse>(responseText);
					if (jr != null && jr.success)
					{
						string jsonText = jr.data.ToString();
						int.TryParse(jsonText, out count);
						return count;
					}
				}
				catch (Exception)
				{
					i++;
					Thread.Sleep(100);//重试延时100毫秒
					SwitchDownloadUrl();
					// Only exceptions retry, after a 100 ms pause and a URL rotation.
					continue;
				}
				// An unsuccessful reply leaves at once with 0 instead of retrying.
				break;
			}
			return count;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static double GetBuildingFileSize(ProductName productName, Province province, City city, Piecearea piecearea)
		{
			// Same retry shape as GetBuildingCount, reading the size as a double; 0 when the reply
			// fails or is not numeric.
			int i = 0;
			double fileSize = 0;
			while (i < maxRetryCount)
			{
				try
				{
					StringBuilder requestData = new StringBuilder();
					//获取票证,操作对象
					string ticket = GetDownloadTicket();
					requestData.Append("ticket=" + System.Web.HttpUtility.UrlEncode(ticket));
					requestData.Append("&productName=" + System.Web.HttpUtility.UrlEncode(productName.ToString()));
					requestData.Append("&province=" + System.Web.HttpUtility.UrlEncode(province.Name));
					requestData.Append("&city=" + System.Web.HttpUtility.UrlEncode(city.Name));
					requestData.Append("&piecearea=" + System.Web.HttpUtility.UrlEncode(piecearea.Name));
					//请求返回数据字符串
					string responseText = PostDataReturnString(requestData.ToString(), ClientContext.DownloadDataURL, "GetBuildingFileSize");//系统级别
					JsonResponse jr = JsonConvert.DeserializeObject<JsonResponse>(responseText);
					if (jr != null && jr.success)
					{
						string jsonText = jr.data.ToString();
						double.TryParse(jsonText, out fileSize);
						return fileSize;
					}
				}
				catch (Exception)
				{
					i++;
					Thread.Sleep(100);//重试延时100毫秒
					SwitchDownloadUrl();
					continue;
				}
				break;
			}
			return fileSize;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static int GetModelCount(ProductName productName, Province province, City city, Piecearea piecearea)
		{
			// Same retry shape for the model count of one district.
			int i = 0;
			int count = 0;
			while (i < maxRetryCount)
			{
				try
				{
					StringBuilder requestData = new StringBuilder();
					//获取票证,操作对象
					string ticket = GetDownloadTicket();
					requestData.Append("ticket=" + System.Web.HttpUtility.UrlEncode(ticket));
					requestData.Append("&productName=" + System.Web.HttpUtility.UrlEncode(productName.ToString()));
					requestData.Append("&province=" + System.Web.HttpUtility.UrlEncode(province.Name));
					requestData.Append("&city=" + System.Web.HttpUtility.UrlEncode(city.Name));
					requestData.Append("&piecearea=" + System.Web.HttpUtility.UrlEncode(piecearea.Name));
					//请求返回数据字符串
					string responseText = PostDataReturnString(requestData.ToString(), ClientContext.DownloadDataURL, "GetModelCount");//系统级别
					JsonResponse jr = JsonConvert.DeserializeObject<JsonResponse>(responseText);
					if (jr != null && jr.success)
					{
						string jsonText = jr.data.ToString();
						int.TryParse(jsonText, out count);
						return count;
					}
				}
				catch (Exception)
				{
					i++;
					Thread.Sleep(100);//重试延时100毫秒
					SwitchDownloadUrl();
					continue;
				}
				break;
			}
			return count;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static double GetModelFileSize(ProductName productName, Province province, City city, Piecearea piecearea)
		{
			// Same retry shape for the model data size, read as a double.
			int i = 0;
			double fileSize = 0;
			while (i < maxRetryCount)
			{
				try
				{
					StringBuilder requestData = new StringBuilder();
					//获取票证,操作对象
					string ticket = GetDownloadTicket();
					requestData.Append("ticket=" + System.Web.HttpUtility.UrlEncode(ticket));
					requestData.Append("&productName=" + System.Web.HttpUtility.UrlEncode(productName.ToString()));
					requestData.Append("&province=" + System.Web.HttpUtility.UrlEncode(province.Name));
					requestData.Append("&city=" + System.Web.HttpUtility.UrlEncode(city.Name));
					requestData.Append("&piecearea=" + System.Web.HttpUtility.UrlEncode(piecearea.Name));
					//请求返回数据字符串
					string responseText = PostDataReturnString(requestData.ToString(), ClientContext.DownloadDataURL, "GetModelFileSize");//系统级别
					JsonResponse jr = JsonConvert.DeserializeObject<JsonResponse>(responseText);
					if (jr != null && jr.success)
					{
						string jsonText = jr.data.ToString();
						double.TryParse(jsonText, out fileSize);
						return fileSize;
					}
				}
				catch (Exception)
				{
					i++;
					Thread.Sleep(100);//重试延时100毫秒
					SwitchDownloadUrl();
					continue;
				}
				break;
			}
			return fileSize;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static VeldaVia.IO.FeatureLayerCollection GetPOIs(ProductName productName, Province province, City city, Piecearea piecearea, bool isSampleData = false)
		{
			// POIs use the shared vector download; city and district have no default here.
			return GetVectors("poi", "poi", productName, province, city, piecearea, isSampleData);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static int GetPOICount(ProductName productName, Province province, City city, Piecearea piecearea)
		{
			// Same retry shape for the POI count.
			int i = 0;
			int count = 0;
			while (i < maxRetryCount)
			{
				try
				{
					StringBuilder requestData = new StringBuilder();
					//获取票证,操作对象
					string ticket = GetDownloadTicket();
					requestData.Append("ticket=" + System.Web.HttpUtility.UrlEncode(ticket));
					requestData.Append("&productName=" + System.Web.HttpUtility.UrlEncode(productName.ToString()));
					requestData.Append("&province=" + System.Web.HttpUtility.UrlEncode(province.Name));
					requestData.Append("&city=" + System.Web.HttpUtility.UrlEncode(city.Name));
					requestData.Append("&piecearea=" + System.Web.HttpUtility.UrlEncode(piecearea.Name));
					//请求返回数据字符串
					string responseText = PostDataReturnString(requestData.ToString(), ClientContext.DownloadDataURL, "GetPOICount");//系统级别
					JsonResponse jr = JsonConvert.DeserializeObject<JsonResponse>(responseText);
					if (jr != null && jr.success)
					{
						string jsonText = jr.data.ToString();
						int.TryParse(jsonText, out count);
						return count;
					}
				}
				catch (Exception)
				{
					i++;
					Thread.Sleep(100);//重试延时100毫秒
					SwitchDownloadUrl();
					continue;
				}
				break;
			}
			return count;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static double GetPOIFileSize(ProductName productName, Province province, City city, Piecearea piecearea)
		{
			// Same retry shape for the POI data size.
			int i = 0;
			double fileSize = 0;
			while (i < maxRetryCount)
			{
				try
				{
					StringBuilder requestData = new StringBuilder();
					//获取票证,操作对象
					string ticket = GetDownloadTicket();
					requestData.Append("ticket=" + System.Web.HttpUtility.UrlEncode(ticket));
					requestData.Append("&productName=" + System.Web.HttpUtility.UrlEncode(productName.ToString()));
					requestData.Append("&province=" + System.Web.HttpUtility.UrlEncode(province.Name));
					requestData.Append("&city=" + System.Web.HttpUtility.UrlEncode(city.Name));
					requestData.Append("&piecearea=" + System.Web.HttpUtility.UrlEncode(piecearea.Name));
					//请求返回数据字符串
					string responseText = PostDataReturnString(requestData.ToString(), ClientContext.DownloadDataURL, "GetPOIFileSize");//系统级别
					JsonResponse jr = JsonConvert.DeserializeObject<JsonResponse>(responseText);
					if (jr != null && jr.success)
					{
						string jsonText = jr.data.ToString();
						double.TryParse(jsonText, out fileSize);
						return fileSize;
					}
				}
				catch (Exception)
				{
					i++;
					Thread.Sleep(100);//重试延时100毫秒
					SwitchDownloadUrl();
					continue;
				}
				break;
			}
			return fileSize;
		}
		//建筑信息
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static VectorDataInfo GetBuildingInfo(ProductName productName, Province province, City city, Piecearea piecearea)
		{
			// These info wrappers differ only in the op name passed to GetVectorDataInfo.
			return GetVectorDataInfo(productName, province, city, piecearea, "GetBuildingInfo");
		}
		//POI信息
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static VectorDataInfo GetPOIInfo(ProductName productName, Province province, City city, Piecearea piecearea)
		{
			return GetVectorDataInfo(productName, province, city, piecearea, "GetPOIInfo");
		}
		//生产模型信息
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static VectorDataInfo GetModelInfo(ProductName productName, Province province, City city, Piecearea piecearea)
		{
			return GetVectorDataInfo(productName, province, city, piecearea, "GetModelInfo");
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static VectorDataInfo GetRoadInfo(ProductName productName, Province province, City city, Piecearea piecearea)
		{
			return GetVectorDataInfo(productName, province, city, piecearea, "GetRoadInfo");
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static VectorDataInfo GetWaterwayInfo(ProductName productName, Province province, City city, Piecearea piecearea)
		{
			return GetVectorDataInfo(productName, province, city, piecearea, "GetWaterwayInfo");
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static VectorDataInfo GetWaterInfo(ProductName productName, Province province, City city, Piecearea piecearea)
		{
			return GetVectorDataInfo(productName, province, city, piecearea, "GetWaterInfo");
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static VectorDataInfo GetRailwayInfo(ProductName productName, Province province, City city, Piecearea piecearea)
		{
			return GetVectorDataInfo(productName, province, city, piecearea, "GetRailwayInfo");
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static VectorDataInfo GetLanduseInfo(ProductName productName, Province province, City city, Piecearea piecearea)
		{
			return GetVectorDataInfo(productName, province, city, piecearea, "GetLanduseInfo");
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static VectorDataInfo GetTrafficPointInfo(ProductName productName, Province province, City city, Piecearea piecearea)
		{
			return GetVectorDataInfo(productName, province, city, piecearea, "GetTrafficPointInfo");
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static VectorDataInfo GetTrafficPolygonInfo(ProductName productName, Province province, City city, Piecearea piecearea)
		{
			return GetVectorDataInfo(productName, province, city, piecearea, "GetTrafficPolygonInfo");
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static VectorDataInfo GetTransportPointInfo(ProductName productName, Province province, City city, Piecearea piecearea)
		{
			return GetVectorDataInfo(productName, province, city, piecearea, "GetTransportPointInfo");
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static VectorDataInfo GetTransportPolygonInfo(ProductName productName, Province province, City city, Piecearea piecearea)
		{
			return GetVectorDataInfo(productName, province, city, piecearea, "GetTransportPolygonInfo");
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static VectorDataInfo GetVectorDataInfo(ProductName productName, Province province, City city, Piecearea piecearea, string op)
		{
			int i = 0;
			// Starts from an empty VectorDataInfo, so an unsuccessful reply or three exceptions
			// return that empty object rather than null. Province, city and district are each sent
			// only when not null, so one call serves every area level.
			VectorDataInfo vectorDataInfo = new VectorDataInfo();
			while (i < maxRetryCount)
			{
				try
				{
					StringBuilder requestData = new StringBuilder();
					//获取票证,操作对象
					string ticket = GetDownloadTicket();
					requestData.Append("ticket=" + System.Web.HttpUtility.UrlEncode(ticket));
					requestData.Append("&productName=" + System.Web.HttpUtility.UrlEncode(productName.ToString()));
					if (province != null)
						requestData.Append("&province=" + System.Web.HttpUtility.UrlEncode(province.Name));
					if (city != null)
						requestData.Append("&city=" + System.Web.HttpUtility.UrlEncode(city.Name));
					if (piecearea != null)
						requestData.Append("&piecearea=" + System.Web.HttpUtility.UrlEncode(piecearea.Name));
					//请求返回数据字符串
					string responseText = PostDataReturnString(requestData.ToString(), ClientContext.DownloadDataURL, op);//系统级别
					JsonResponse jr = JsonConvert.DeserializeObject<JsonResponse>(responseText);
					if (jr != null && jr.success)
					{
						string jsonText = jr.data.ToString();
						vectorDataInfo = JsonConvert.DeserializeObject<VectorDataInfo>(jsonText);
						return vectorDataInfo;
					}
				}
				catch (Exception)
				{
					i++;
					Thread.Sleep(100);//重试延时100毫秒
					SwitchDownloadUrl();
					continue;
				}
				break;
			}
			return vectorDataInfo;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static double GetDEMFileSize(ProductName productName, Province province)
		{
			// Same retry shape for the DEM size of a whole province; only the province is sent.
			int i = 0;
			double fileSize = 0;
			while (i < maxRetryCount)
			{
				try
				{
					StringBuilder requestData = new StringBuilder();
					//获取票证,操作对象
					string ticket = GetDownloadTicket();
					requestData.Append("ticket=" + System.Web.HttpUtility.UrlEncode(ticket));
					requestData.Append("&productName=" + System.Web.HttpUtility.UrlEncode(productName.ToString()));
					requestData.Append("&province=" + System.Web.HttpUtility.UrlEncode(province.Name));
					//请求返回数据字符串
					string responseText = PostDataReturnString(requestData.ToString(), ClientContext.DownloadDataURL, "GetDEMFileSize");//系统级别
					var jr = JsonConvert.DeserializeObject<JsonResponse>(responseText); 
					if (jr != null && jr.success)
					{
						string jsonText = jr.data.ToString();
						double.TryParse(jsonText, out fileSize);
						return fileSize;
					}
				}
				catch (Exception)
				{
					i++;
					Thread.Sleep(100);//重试延时100毫秒
					SwitchDownloadUrl();
					continue;
				}
				break;
			}
			return fileSize;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static List<DEMModel> GetDEMDownloadUrls()
		{
			int i = 0;
			// Null unless a successful reply arrives; an unsuccessful reply breaks out at once and
			// leaves it null.
			List<DEMModel> downloadUrls = null;
			while (i < maxRetryCount)
			{
				try
				{
					StringBuilder requestData = new StringBuilder();
					//获取票证,操作对象
					string ticket = GetDownloadTicket();
					requestData.Append("ticket=" + System.Web.HttpUtility.UrlEncode(ticket));
					//请求返回数据字符串
					string responseText = PostDataReturnString(requestData.ToString(), ClientContext.DownloadDataURL, "GetDEMDownloadUrls");//系统级别
					var jr = JsonConvert.DeserializeObject<JsonResponse>(responseText); 
					if (jr != null && jr.success)
					{
						downloadUrls = JsonConvert.DeserializeObject<List<DEMModel>>(jr.data.ToString()); 
					}
				}
				catch (Exception)
				{
					i++;
					Thread.Sleep(100);//重试延时100毫秒
					SwitchDownloadUrl();
					continue;
				}
				break;
			}
			return downloadUrls;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static int GetBuildingDownloadCount(ProductName productName)
		{
			int i = 0;
			// Starts at int.MaxValue, so a failed or unsuccessful query reports int.MaxValue,
			// while a successful reply that does not parse sets 0, since TryParse writes 0 on
			// failure. Unlike the region queries the reply is decrypted.
			int downloadCount = int.MaxValue;
			while (i < maxRetryCount)
			{
				try
				{
					string ticket = GetDownloadTicket();
					StringBuilder requestData = new StringBuilder();
					UserModel user = GetUser();
					requestData.Append("ticket=" + System.Web.HttpUtility.UrlEncode(ticket));
					requestData.Append("&email=" + user.Email);
					requestData.Append("&productName=" + System.Web.HttpUtility.UrlEncode(productName.ToString()));
					//请求返回数据字符串
					string responseText = PostDataReturnString(requestData.ToString(), ClientContext.DownloadDataURL, "GetBuildingDownloadCount");//系统级别
					// Decrypt never throws, so an undecryptable reply ends the loop through break
					// rather than a retry.
					var jr = Decrypt(responseText);
					if (jr != null && jr.success)
					{
						string jsonText = jr.data.ToString();
						int.TryParse(jsonText, out downloadCount);
					}

				}
				catch (Exception)
				{
					i++;
					Thread.Sleep(100);//重试延时100毫秒
					SwitchDownloadUrl();
					continue;
				}
				break;
			}
			return downloadCount;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static int GetRoadDownloadCount(ProductName productName)
		{
			int i = 0;
			// Same shape as GetBuildingDownloadCount, for roads.
			int downloadCount = int.MaxValue;
			while (i < maxRetryCount)
			{
				try
				{
					string ticket = GetDownloadTicket();
					StringBuilder requestData = new StringBuilder();
					UserModel user = GetUser();
					requestData.Append("ticket=" + System.Web.HttpUtility.UrlEncode(ticket));
					requestData.Append("&email=" + user.Email);
					requestData.Append("&productName=" + System.Web.HttpUtility.UrlEncode(productName.ToString()));
					//请求返回数据字符串
					string responseText = PostDataReturnString(requestData.ToString(), ClientContext.DownloadDataURL, "GetRoadDownloadCount");//系统级别
					var jr = Decrypt(responseText);
					if (jr != null && jr.success)
					{
						string jsonText = jr.data.ToString();
						int.TryParse(jsonText, out downloadCount);
					}

				}
				catch (Exception)
				{
					i++;
					Thread.Sleep(100);//重试延时100毫秒
					SwitchDownloadUrl();
					continue;
				}
				break;
			}
			return downloadCount;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static int GetModelDownloadCount(ProductName productName)
		{
			int i = 0;
			// Same shape as GetBuildingDownloadCount, for models.
			int downloadCount = int.MaxValue;
			while (i < maxRetryCount)
			{
				try
				{
					string ticket = GetDownloadTicket();
					StringBuilder requestData = new StringBuilder();
					UserModel user = GetUser();
					requestData.Append("ticket=" + System.Web.HttpUtility.UrlEncode(ticket));
					requestData.Append("&email=" + user.Email);
					requestData.Append("&productName=" + System.Web.HttpUtility.UrlEncode(productName.ToString()));
					//请求返回数据字符串
					string responseText = PostDataReturnString(requestData.ToString(), ClientContext.DownloadDataURL, "GetModelDownloadCount");//系统级别
					var jr = Decrypt(responseText);
					if (jr != null && jr.success)
					{
						string jsonText = jr.data.ToString();
						int.TryParse(jsonText, out downloadCount);
					}

				}
				catch (Exception)
				{
					i++;
					Thread.Sleep(100);//重试延时100毫秒
					SwitchDownloadUrl();
					continue;
				}
				break;
			}
			return downloadCount;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static int GetPOIDownloadCount(ProductName productName)
		{
			int i = 0;
			// Same start value, but int.Parse is used: non-numeric data throws, is retried, and
			// after three failures leaves int.MaxValue.
			int downloadCount = int.MaxValue;
			while (i < maxRetryCount)
			{
				try
				{
					string ticket = GetDownloadTicket();
					StringBuilder requestData = new StringBuilder();
					UserModel user = GetUser();
					requestData.Append("ticket=" + System.Web.HttpUtility.UrlEncode(ticket));
					requestData.Append("&email=" + user.Email);
					requestData.Append("&productName=" + System.Web.HttpUtility.UrlEncode(productName.ToString()));
					//请求返回数据字符串
					string responseText = PostDataReturnString(requestData.ToString(), ClientContext.DownloadDataURL, "GetPOIDownloadCount");//系统级别
					var jr = Decrypt(responseText);
					if (jr != null && jr.success)
					{
						downloadCount = int.Parse(jr.data.ToString());
					}

				}
				catch (Exception)
				{
					i++;
					Thread.Sleep(100);//重试延时100毫秒
					SwitchDownloadUrl();
					continue;
				}
				break;
			}
			return downloadCount;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static int GetMaxDownloadCountEveryDay()
		{
			int i = 0;
			// Defaults to 1 when the query fails or is unsuccessful; non-numeric data throws from
			// int.Parse and is retried.
			int maxNum = 1;
			while (i < maxRetryCount)
			{
				try
				{
					string ticket = GetDownloadTicket();
					StringBuilder requestData = new StringBuilder();
					requestData.Append("ticket=" + System.Web.HttpUtility.UrlEncode(ticket));
					//请求返回数据字符串
					string responseText = PostDataReturnString(requestData.ToString(), ClientContext.DownloadDataURL, "GetMaxDownloadCountEveryDay");//系统级别
					var jr = Decrypt(responseText);
					if (jr != null && jr.success)
					{
						maxNum = int.Parse(jr.data.ToString());
					}
				}
				catch (Exception)
				{
					i++;
					Thread.Sleep(100);//重试延时100毫秒
					SwitchDownloadUrl();
					continue;
				}
				break;
			}
			return maxNum;
		}
		#endregion

		#region [ DEMTile Operate ]

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static NetTopologySuite.Features.AttributesTable CreateAttributesTable(string /*Province*/code, string /*TileName*/name)
		{
			// The two fields match the ones AddFields declares, so features built here fit a layer
			// prepared by AddFields.
			NetTopologySuite.Features.AttributesTable table = new AttributesTable();
			table.AddAttribute("CODE", code);
			table.AddAttribute("NAME", name);
			return table;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static IFeature GetProvinceFeature(Province province)
		{
			// Parses the WKT with the shared reader; malformed WKT throws to the caller.
			return new Feature(reader.Read(province.WKT), CreateAttributesTable(province.Code, province.Name));
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static IFeature GetCityFeature(City city)
		{
			return new Feature(reader.Read(city.WKT), CreateAttributesTable(city.Code, city.Name));
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static IFeature GetPieceareaFeature(Piecearea piecearea)
		{
			// District names repeat across cities, so the name is prefixed with the parent the
			// caller has set.
			return new Feature(reader.Read(piecearea.WKT), CreateAttributesTable(piecearea.Code, piecearea.ParentTown + piecearea.Name));
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static IFeature GetTownFeature(Town town)
		{
			// Town uses its lowercase code property for CODE.
			return new Feature(reader.Read(town.WKT), CreateAttributesTable(town.code, town.Name));
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void AddFields(FeatureLayer fl)
		{
			// Both fields are declared as dBase string columns.
			fl.AddField(new DbaseFieldDescriptor
			{
				Name = "CODE",
				DbaseType = DbaseFieldDescriptor.GetDbaseType(typeof(string))
			});
			fl.AddField(new DbaseFieldDescriptor
			{
				Name = "NAME",
				DbaseType = DbaseFieldDescriptor.GetDbaseType(typeof(string))
			});
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool SaveLayer(VeldaVia.IO.FeatureLayerCollection featureLayerCollection, ProductName productName)
		{
			// Writes the layers as GeoJSON, serialises the writer's result to JSON text and posts
			// it with the token; versionInfo is null, so a silent re-login sends the calling
			// executable's version.
			VeldaVia.IO.GeoJSONWriter writer = new VeldaVia.IO.GeoJSONWriter(false);
			var vectors = writer.Write(featureLayerCollection);
			string jsonText = JsonConvert.SerializeObject(vectors);
			StringBuilder postData = new StringBuilder();
			postData.Append("json=" + HttpUtility.UrlEncode(jsonText));
			JsonResponse jr = ClientCommon.PostDataAndAutoLogin(productName,null, postData.ToString(), ClientContext.LayerURL, "SaveLayer");
			return jr.success;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static List<LayerIndex> GetLayerInfo(ProductName productName)
		{
			StringBuilder postData = new StringBuilder();
			// Reads the layer index with the token, logging in silently once if needed; null on
			// failure.
			JsonResponse jr = ClientCommon.PostDataAndAutoLogin(productName, null, postData.ToString(), ClientContext.LayerURL, "GetLayerInfo");
			if (jr != null && jr.success)
			{
				return JsonConvert.DeserializeObject<List<LayerIndex>>(jr.data.ToString());
			}
			return null;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static VeldaVia.IO.FeatureLayerCollection LoadLayer(string ID, ProductName productName)
		{
			StringBuilder postData = new StringBuilder();
			postData.Append("id=" + HttpUtility.UrlEncode(ID));
			JsonResponse jr = ClientCommon.PostDataAndAutoLogin(productName, null, postData.ToString(), ClientContext.LayerURL, "LoadLayer");
			if (jr != null && jr.success)
			{
				// The data is a dictionary of strings that GeoJSONReader turns into layers.
				Dictionary<string, string> vectors = JsonConvert.DeserializeObject<Dictionary<string, string>>(jr.data.ToString());
				VeldaVia.IO.GeoJSONReader reader = new VeldaVia.IO.GeoJSONReader();
				return reader.Read(vectors);
			}
			return null;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static VeldaVia.IO.FeatureLayerCollection LoadLayer(string workspace, string layerName, ProductName productName)
		{
			StringBuilder postData = new StringBuilder();
			postData.Append("workspace=" + HttpUtility.UrlEncode(workspace));
			// Same request, selecting the layer by workspace and name instead of ID.
			postData.Append("&name=" + HttpUtility.UrlEncode(layerName));
			JsonResponse jr = ClientCommon.PostDataAndAutoLogin(productName, null, postData.ToString(), ClientContext.LayerURL, "LoadLayer");
			if (jr != null && jr.success)
			{
				Dictionary<string, string> vectors = JsonConvert.DeserializeObject<Dictionary<string, string>>(jr.data.ToString());
				VeldaVia.IO.GeoJSONReader reader = new VeldaVia.IO.GeoJSONReader();
				return reader.Read(vectors);
			}
			return null;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static FtpServerInfo GetFtpServerInfo(string fileName = "")
		{
			// A single ticket fetch and one decrypted post without retries; a ticket failure
			// throws, while a failed post returns null.
			string ticket = GetDownloadTicket();
			StringBuilder postData = new StringBuilder();
			postData.Append("ticket=" + HttpUtility.UrlEncode(ticket));
			postData.Append("&fileName=" + HttpUtility.UrlEncode(fileName));
			JsonResponse jr = ClientCommon.PostDataDecrypt(postData.ToString(), ClientContext.DownloadDataURL, "GetFtpServerInfo");
			if (jr != null && jr.success) return JsonConvert.DeserializeObject<FtpServerInfo>(jr.data.ToString());
			else return null;
		}
		#endregion
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetDotNet45PlusVersion()
		{
			// Reads the Release value of the .NET Framework 4 full-install key in the 32-bit
			// registry view and returns the newest version whose minimum release number it
			// reaches, checking from the highest down: a Release of 530000 is at least 528040 but
			// below 533320, so the result is "4.8". No key, no value, or a value below every
			// threshold returns an empty string.
			using (RegistryKey ndpKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\"))
			{
				if (ndpKey != null && ndpKey.GetValue("Release") != null)
				{
					// Checking the version using >= will enable forward compatibility.
					int releaseKey = (int)ndpKey.GetValue("Release");
					if (releaseKey >= 533320) return "4.8.1";
					if (releaseKey >= 528040) return "4.8";
					if (releaseKey >= 461808) return "4.7.2";
					if (releaseKey >= 461308) return "4.7.1";
					if (releaseKey >= 460798) return "4.7";
					if (releaseKey >= 394802) return "4.6.2";
					if (releaseKey >= 394254) return "4.6.1";
					if (releaseKey >= 393295) return "4.6";
					if (releaseKey >= 379893) return "4.5.2";
					if (releaseKey >= 378675) return "4.5.1";
					if (releaseKey >= 378389) return "4.5";
					// This code should never execute. A non-null release key should mean
					// that 4.5 or later is installed.
					return "";
				}
				else
				{
					return "";
				}
			}
		}
		/// <summary>
		/// 是否安装.NET 4.8
		/// </summary>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsDotNet48Installed()
		{
			string version = GetDotNet45PlusVersion();
			// Only the two 4.8 strings count; any Release at or above the top threshold is
			// reported as 4.8.1, so newer installs still pass.
			return version == "4.8" || version == "4.8.1";
		}
		/// <summary>
		/// 安装.NET 4.8
		/// </summary>
		/// <param name="window"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool InstallDotNet48(ContentControl window)
		{
			// Same prompt-and-download flow as the other runtime installers, with one URL for
			// every architecture.
			MessageBoxResult result = MessageBoxHelper.Show(window,
												"当前计算机未安装 Microsoft .NET Framework 4.8，地图下载器需要.NET 4.8组件库才能运行，是否立即下载安装?",
												"下载提示",
												MessageBoxButton.YesNo);
			if (result == MessageBoxResult.Yes)
			{
				string downloadUrl = ClientContext.NDP48_DownloadURL;
				ProgressWin win = new ProgressWin(downloadUrl, "Microsoft .NET Framework 4.8下载", null);
				win.Message = "正在下载 Microsoft .NET Framework 4.8......";
				if (ClientContext.CurrentMainWindow is RadRibbonWindow)
					win.Margin = true;
				win.Owner = window;
				win.ShowDialog();
				return !win.IsCancelled;
			}
			return false;
		}
	}
}
