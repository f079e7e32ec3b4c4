/*
 * Shows the health of drives found by the ssd controller, lets the user rename a drive's volume
 * label, and runs a tamper check that compares the drive's files against a log of relative paths
 * and hashes. The check runs on a worker task and never touches controls directly. It reports
 * through the static kbnTemper state and addValue percentage, which a one-second DispatcherTimer
 * reads on the UI thread to update progress, restore buttons and show the result dialog. Stopping
 * a check cancels the shared static tokenSource and replaces it. Closing re-enables the tray menus
 * and stops the timer, and Window_Closed disposes the controller.
 */
namespace ResidentApplication
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.IO;
	using System.Linq;
	using System.Management;
	using System.Text;
	using System.Text.RegularExpressions;
	using System.Threading;
	using System.Threading.Tasks;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using System.Windows.Media;
	using System.Windows.Threading;

	using Forms = System.Windows.Forms;

	/// <summary>
	/// MainWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class MainWindow : Window
	{
		private DeviceInfo obj;
		/// <summary>
		/// Drive controller used by every handler; it is disposed and set to null when no drive is
		/// found and again in Window_Closed.
		/// </summary>
		private priderio.ssdControl ssd = null;
		/// <summary>
		/// Tray owner: Window_Closing re-enables its context menus and clears its mf, and
		/// Close_Click closes mf instead of this window when mf is set.
		/// </summary>
		private NotifyIconWrapper notifyIconWrapper = null;

		// 個体情報設定用のタイマー
		DispatcherTimer _timer;

		/// <summary>
		/// Taken from DataContext in Tamper_Click; the timer's EXEC branch writes Progress through
		/// it.
		/// </summary>
		private ViewModel vm;

		// error code
		private static readonly int status_GOOD = 0;
		private static readonly int status_WARNING = 1;
		private static readonly int status_ALARM = 2;

		/// <summary>
		/// Each finding is written to the tamper log as one of these labels, a "|" and the path
		/// relative to the drive root.
		/// </summary>
		private static readonly string ERR_HASH_NOT_MATCH = "ファイル改ざん検出";
		private static readonly string ERR_INVALID_FILE = "不正ファイルが存在";
		private static readonly string ERR_FILE_NOT_FOUND = "あるべきものが無い";
		private static readonly string ERR_INVALID_FOLDER = "不正フォルダー存在";

		/// <summary>
		/// All three names are relative to the drive root; they are joined straight onto the root
		/// path, which therefore has to end in a separator.
		/// </summary>
		private static readonly string FILE_NAME_LOG = "PriderioRecLog.log";
		public static readonly string FILE_NAME_TAMPER_LOG = "PriderioTamperLog.log";
		private static readonly string FILE_NAME_URL = "Priderio URL.url";

		/// <summary>
		/// System folders that are never reported as stray entries when they sit directly under the
		/// root.
		/// </summary>
		private static readonly string FILE_NAME_EXCEPTION1 = "System Volume Information";
		private static readonly string FILE_NAME_EXCEPTION2 = @"$RECYCLE.BIN";

		/// <summary>
		/// Shared between the UI and the worker; TamperStop_Click cancels the current source and
		/// installs a fresh one for the next run.
		/// </summary>
		public static CancellationTokenSource tokenSource = new CancellationTokenSource();

		/// <summary>
		/// KBN_MAINWINDOW state written by the worker and read and reset by the timer; addValue
		/// runs 0–50 during the first pass and 50–100 during the second.
		/// </summary>
		private static int kbnTemper = 0;
		private static double addValue = 0d;

		// ウインドウが閉じられる前に、タスクトレイのメニューを有効に戻すハンドラです
		protected virtual void Window_Closing(object sender, CancelEventArgs e)
		{
			// Re-enabling the tray menus and clearing mf lets the tray open a new window after
			// this one closes.
			this.notifyIconWrapper.EnabledContextMenu(true, 0);
			this.notifyIconWrapper.EnabledContextMenuUtilityForm(true);
			this.notifyIconWrapper.mf = null;
		}

		public MainWindow(NotifyIconWrapper aNotifyIconWrapper, string dLetter)
		{
			// Must run before any named control is touched below.
			this.InitializeComponent();

			this.Background = new SolidColorBrush(Colors.Gray);

			this.notifyIconWrapper = aNotifyIconWrapper;

			int indexSelectDrive;
			int Index;
			int selectdrive;
			double val = 0;
			// A fresh ViewModel is created; Tamper_Click later reads it back through DataContext.
			this.DataContext = new ViewModel();

			/* progress bar */
			CircleProgressBar.SetValue(ref this.foreroundBar, val, true);
			CircleProgressBar.SetValue(ref this.backgroundBar, val, false);

			// init
			this.obj = new DeviceInfo();
			this.ssd = new priderio.ssdControl();

			// With no matching drive the window closes at once and returns, so the drive list and
			// the timer are never set up.
			if (this.ssd.driveSearch() == false)
			{
				_ = System.Windows.Forms.MessageBox.Show("該当SSDが接続されていません", "Information", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button1);
				this.ssd.Dispose();
				this.ssd = null;
				this.Close();
				return;
			}

			indexSelectDrive = 0;
			Index = 0;
			selectdrive = 0;

			// Walks the 24 slots of the parallel driveExist/driveName arrays and adds one letter
			// per named drive. Index counts only added items, so selectdrive is a combo index, not
			// a slot index. Example: drives in slots 3 and 7 with dLetter "H:" matching slot 7
			// give selectdrive 1. With no match it stays 0, the first item.
			for (; indexSelectDrive < 24; indexSelectDrive++)
			{
				if (this.ssd.driveExist[indexSelectDrive] == true)
				{
					if (this.ssd.driveName[indexSelectDrive] != "")
					{
						_ = this.SelectDrive.Items.Add(this.ssd.driveName[indexSelectDrive].Substring(0, 1));

						// dLetter must hold at least one character, or Substring throws.
						if (dLetter.Substring(0, 1) == this.ssd.driveName[indexSelectDrive].Substring(0, 1))
						{
							selectdrive = Index;
						}

						Index++;
					}
				}
			}

			this.SelectDrive.IsEnabled = true;
			this.ReadBar.IsEnabled = false;

			// Selecting the item lets SelectDrive_SelectionChanged map the letter back to a slot
			// and load its data.
			this.SelectDrive.SelectedIndex = selectdrive;

			this.designButtonDisable(this.TamperStop);
			this.designButtonDisable(this.BtnDriveChange);

			this.SetupTimer();
			this.Topmost = true;
		}

		/// <summary>
		/// BtnClose gets a lighter gray background than the other buttons; every button gets the
		/// same gray text and border.
		/// </summary>
		private void designButtonDisable(MaterialDesignButton designButton)
		{
			designButton.IsEnabled = false;

			if (designButton.Name == "BtnClose")
			{
				designButton.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#E1E6F5"));
			}
			else
			{
				designButton.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#C8CDE6"));
			}

			designButton.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFADB4B8"));
			designButton.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFADB4B8"));
		}

		/// <summary>
		/// Enabled look: white background with blue text and border.
		/// </summary>
		private void designButtonEnable(MaterialDesignButton designButton)
		{
			designButton.IsEnabled = true;

			designButton.Background = (SolidColorBrush)new SolidColorBrush(Colors.White);
			designButton.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#143CFA"));
			designButton.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#143CFA"));
		}

		private void Window_Closed(object sender, EventArgs e)
		{
			if (this.ssd != null)
			{
				this.ssd.Dispose();
			}
			this.ssd = null;
		}

		// SSD情報を取得して各コントロールに設定
		private void SetDeviceInfoData()
		{
			// The identify data is refreshed before being read, and cond is the overall state that
			// drives both the label and the ring color below.
			_ = this.ssd.getIdentifyData(this.ssd.SELECTED_DRIVE);
			int indexSetDataTemper;
			int cond = this.ssd.IsThereError();
			System.Reflection.AssemblyName asmName = System.Reflection.Assembly.GetExecutingAssembly().GetName();

			// Identify entries 10 and 8 are shown as the record start date and the last check
			// date, together with the assembly version.
			this.VerbatLogo.ToolTip = "記録開始日 \t" + this.ssd.identifyData[10] + "\r\n" +
									  "最終検査日 \t" + this.ssd.identifyData[08] + "\r\n" +
									  "ソフトバージョン \t" + asmName.Version.ToString();

			this.Label_device_state.FontSize = 14.0;
			this.Label_device_state.Foreground = (SolidColorBrush)new SolidColorBrush(Colors.Black);

			if (cond == status_GOOD)
			{
				this.Label_device_state.Content = this.ssd.errData[this.ssd.ERR_CODE[0]].name.ToString();
			}
			else if (cond == status_ALARM)
			{
				indexSetDataTemper = 0;
				// Scans ERR_CODE until it reaches a 0 entry and shows the first error whose level
				// equals cond. If no entry matches, the label keeps its old text. The loop has no
				// upper bound and stops only at a 0 entry.
				for (; this.ssd.ERR_CODE[indexSetDataTemper] != status_GOOD; indexSetDataTemper++)
				{
					if (this.ssd.errData[this.ssd.ERR_CODE[indexSetDataTemper]].lv == status_ALARM)
					{
						this.Label_device_state.Content = this.ssd.errData[this.ssd.ERR_CODE[indexSetDataTemper]].name.ToString();
						break;
					}
				}
			}
			else if (cond == status_WARNING)
			{
				indexSetDataTemper = 0;
				for (; this.ssd.ERR_CODE[indexSetDataTemper] != status_GOOD; indexSetDataTemper++)
				{
					if (this.ssd.errData[this.ssd.ERR_CODE[indexSetDataTemper]].lv == status_WARNING)
					{
						this.Label_device_state.Content = this.ssd.errData[this.ssd.ERR_CODE[indexSetDataTemper]].name.ToString();
						break;
					}
				}
			}

			/* progress bar */
			CircleProgressBar.SetValue(ref this.foreroundBar, 100, true);
			CircleProgressBar.SetValue(ref this.backgroundBar, 100, false);

			this.volume.Value = 100;

			if (cond == status_GOOD)
			{
				this.DCondition.Text = "正 常";
				this.DCondition.Foreground = (SolidColorBrush)new SolidColorBrush(Colors.Black);
				this.foreroundBar.Stroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#64C800"));
				this.foreroundBar.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#E1E6F5"));

				// 検査ボタン
				this.TamperStart.Visibility = Visibility.Visible;
				this.TamperStop.Visibility = Visibility.Visible;
				this.BtnDriveChange.Visibility = Visibility.Visible;
			}
			else if (cond == status_WARNING)
			{
				this.DCondition.Text = "注 意";
				this.DCondition.Foreground = (SolidColorBrush)new SolidColorBrush(Colors.Black);
				this.foreroundBar.Stroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFAA00"));
				this.foreroundBar.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFAA00"));

				// 検査ボタン
				this.TamperStart.Visibility = Visibility.Visible;
				this.TamperStop.Visibility = Visibility.Visible;
				this.BtnDriveChange.Visibility = Visibility.Visible;
			}
			else if (cond == status_ALARM)
			{
				this.DCondition.Text = "警 告";
				this.DCondition.Foreground = (SolidColorBrush)new SolidColorBrush(Colors.White);
				this.foreroundBar.Stroke = new SolidColorBrush(Colors.Red);
				this.foreroundBar.Fill = new SolidColorBrush(Colors.Red);
				// In the alarm state the check, stop and rename buttons are hidden, so none of
				// these actions can be started.
				this.TamperStart.Visibility = Visibility.Hidden;
				this.TamperStop.Visibility = Visibility.Hidden;
				this.BtnDriveChange.Visibility = Visibility.Hidden;
			}
		}

		// progressbar
		private void volume_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			_ = this.volume.Value;
		}

		private void volume1_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			_ = this.volume1.Value;
		}

		private void volume2_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			_ = this.volume2.Value;
		}

		private void SelectDrive_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Finds the slot whose first letter equals the selected item, makes it SELECTED_DRIVE
			// and reloads its info, label and progress display.
			for (int Index = 0; Index < 24; Index++)
			{
				if (this.ssd.driveExist[Index] == true)
				{
					if (this.ssd.driveName[Index] != "")
					{
						if (this.ssd.driveName[Index].Substring(0, 1) == this.SelectDrive.SelectedItem.ToString())
						{
							this.ssd.SELECTED_DRIVE = Index;
							this.SetDeviceInfoData();

							DriveInfo driveInfo = new DriveInfo(this.ssd.WhatIsDriveLetter(this.ssd.SELECTED_DRIVE));
							this.VolumeLabelBox.Text = driveInfo.VolumeLabel;

							// Assigning VolumeLabelBox.Text just above raises TextChanged, which
							// enables BtnDriveChange, so it has to be disabled again afterwards.
							this.designButtonDisable(this.BtnDriveChange);
							this.InspectionProgress.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFE1E6F5"));
							this.InspectionProgress.Value = 0;
							this.progress.Content = "";
						}
					}
				}
			}
		}

		private void TamperStop_Click(object sender, RoutedEventArgs e)
		{
			// The running worker still holds the old token, so it sees the cancellation and ends
			// as FAILED. The new source serves the next run.
			tokenSource.Cancel();
			tokenSource = new CancellationTokenSource();
			this.TamperStopClick(true);
			this.TamperStop.IsEnabled = false;

			this.vm = this.DataContext as ViewModel;
		}

		public static void ResetTolenSource()
		{
			// Replaces the source without cancelling it, so anyone holding the old token is
			// unaffected.
			tokenSource = new CancellationTokenSource();
		}

		/// <summary>
		/// Runs on a worker thread and never touches controls: it reports only through the static
		/// kbnTemper and addValue, which the one-second timer in SetUserControlTaskVer reads on the
		/// UI thread. Every exit sets kbnTemper so the timer can restore the controls, and the caller
		/// sets FAILED when it throws; the returned value is ignored by the caller.
		/// </summary>
		public static int ExecTamper(System.Threading.CancellationToken token, string selected_path, priderio.ssdControl ssd)
		{
			// Collects one "label|relativePath\n" line per finding; an empty builder means the
			// drive is clean.
			StringBuilder sb = new StringBuilder();
			int cond = 1;
			double logLine = 0;
			double logLineCount = 0;
			string pathTemp = selected_path;
			string pathLog;
			DateTime timeLog;

			// check
			using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM win32_share"))
			{
				foreach (var share in searcher.Get().Cast<ManagementObject>().Select(x => new { Name = x["Name"], Path = x["Path"] }))
				{
				}
			}

			// An empty path falls back to the controller's first drive path.
			if (selected_path == "")
			{
				pathTemp = ssd.firstDrivePath();
			}

			pathLog = FILE_NAME_LOG;
			pathLog = pathTemp + pathLog;

			logLine = File.ReadAllLines(pathLog).Length;

			// Opened with FileShare.ReadWrite and kept open, because the second pass re-reads the
			// same stream once per drive entry.
			using (FileStream fconf = new FileStream(pathLog, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				using (StreamReader sr = new StreamReader(fconf, Encoding.UTF8))
				{
					while (true)
					{
						string line;

						try
						{
							line = sr.ReadLine();
						}
						catch
						{
							kbnTemper = (int)KBN_MAINWINDOW.FAILED;
							return 0;
						}

						if (line == null)
						{
							break;
						}

						logLineCount++;

						addValue = (logLineCount / logLine) * 50;

						if (token.IsCancellationRequested)
						{
							kbnTemper = (int)KBN_MAINWINDOW.FAILED;
							return 0;
						}

						// Each log line is split on '|': field 1 is the path relative to the drive
						// root and field 2 is the stored hash. A line with fewer than two
						// separators throws here, and the caller ends the run as FAILED.
						string[] lineReader = line.Split('|');

						// An existing file is hashed and compared with field 2. A path that is
						// neither a file nor a directory counts as missing. Directories listed in
						// the log are not hashed.
						if (File.Exists(pathTemp + lineReader[1]))
						{
							if (NotifyIconWrapper.GetHashData(pathTemp + lineReader[1]) != lineReader[2])
							{
								_ = sb.Append(ERR_HASH_NOT_MATCH + "|" + lineReader[1] + "\n");
							}
						}
						else if (Directory.Exists(pathTemp + lineReader[1]) == false)
						{
							_ = sb.Append(ERR_FILE_NOT_FOUND + "|" + lineReader[1] + "\n");
						}
					}

					string[] params_path;
					bool check_OK;

					try
					{
						// Lists every file and directory under the root recursively; any failure,
						// such as a denied folder, ends the run as FAILED.
						params_path = Directory.GetFileSystemEntries(pathTemp, "*", SearchOption.AllDirectories);
					}
					catch
					{
						kbnTemper = (int)KBN_MAINWINDOW.FAILED;
						return 0;
					}

					//Directory.GetFiles()で<DirectoryPath>以下のすべてのサブフォルダを対象にファイル取得
					check_OK = false;

					// The denominator counts files only, while the loop also visits directories,
					// so addValue can pass 100; the timer caps the shown value at 100.
					logLine = Directory.GetFiles(pathTemp, "*", SearchOption.AllDirectories).Length;
					logLineCount = 0;

					foreach (string s in params_path)
					{
						logLineCount++;
						// Example: with 40 files, the 10th entry gives 50 + 10/40*50 = 62.5.
						addValue = 50 + ((logLineCount / logLine) * 50);

						if (token.IsCancellationRequested)
						{
							kbnTemper = (int)KBN_MAINWINDOW.FAILED;
							return 0;
						}

						check_OK = false;

						// The log is re-read from the start for every entry. DiscardBufferedData
						// is needed after Seek, or the reader would return text buffered from the
						// old position. The cost grows as entries × log lines.
						sr.BaseStream.Seek(0, SeekOrigin.Begin);
						sr.DiscardBufferedData();

						while (true)
						{
							string line;

							try
							{
								line = sr.ReadLine();
							}
							catch
							{
								kbnTemper = (int)KBN_MAINWINDOW.FAILED;
								return 0;
							}

							if (line == null)
							{
								break;
							}

							if (token.IsCancellationRequested)
							{
								kbnTemper = (int)KBN_MAINWINDOW.FAILED;
								return 0;
							}

							string[] lineReader = line.Split('|');

							// Substring(2) drops the drive letter and colon, so "E:\docs\a.txt"
							// becomes "\docs\a.txt". That result must equal field 1 exactly, case
							// included, so log paths start with a backslash.
							if (s.Substring(2, s.Length - 2) == lineReader[1])
							{
								check_OK = true;
								break;
							}
						}

						if (check_OK == false)
						{
							// An entry missing from the log is skipped only when an excepted name
							// begins at index 1, right after the leading separator. Example:
							// "\System Volume Information\x" gives index 1 and is skipped, while
							// "\sub\PriderioRecLog.log" gives index 5 and is reported.
							if (Directory.Exists(s))
							{
								if (s.Substring(2, s.Length - 2).IndexOf(FILE_NAME_EXCEPTION1) != 1
									&& s.Substring(2, s.Length - 2).IndexOf(FILE_NAME_EXCEPTION2) != 1)
								{
									_ = sb.Append(ERR_INVALID_FOLDER + "|" + s.Substring(2, s.Length - 2) + "\n");
								}
							}
							else
							{
								if (s.Substring(2, s.Length - 2).IndexOf(FILE_NAME_LOG) != 1
									&& s.Substring(2, s.Length - 2).IndexOf(FILE_NAME_TAMPER_LOG) != 1
									&& s.Substring(2, s.Length - 2).IndexOf(FILE_NAME_URL) != 1
									&& s.Substring(2, s.Length - 2).IndexOf(FILE_NAME_EXCEPTION1) != 1
									&& s.Substring(2, s.Length - 2).IndexOf(FILE_NAME_EXCEPTION2) != 1)
								{
									_ = sb.Append(ERR_INVALID_FILE + "|" + s.Substring(2, s.Length - 2) + "\n");
								}
							}
						}
					}
				}

				// log output

				if (ssd == null)
				{
					// With no controller nothing is written; SECEED only makes the timer re-enable
					// the controls.
					kbnTemper = (int)KBN_MAINWINDOW.SECEED;
					return 0;
				}

				// One more cancellation check before anything is written to the drive.
				if (token.IsCancellationRequested)
				{
					kbnTemper = (int)KBN_MAINWINDOW.FAILED;
					return 0;
				}

				try
				{
					// beforeWrite and afterWrite bracket the write to the drive; their failures
					// are ignored so that the log write is still attempted.
					ssd.beforeWrite(pathTemp);
				}
				catch
				{
				}

				// The drive is clean when nothing was found, before the date line is added.
				bool clean = sb.Length == 0;

				timeLog = DateTime.Now;
				// Fields are not zero-padded, so 9:05:03 is written as "9:5:3".
				_ = sb.Append("Last Check Date: \t").Append(timeLog.Year).Append("/").Append(timeLog.Month).Append("/").Append(timeLog.Day).Append(" ").
					Append(timeLog.Hour).Append(":").Append(timeLog.Minute).Append(":").Append(timeLog.Second).Append("\n");
				try
				{
					// Each run overwrites the previous tamper log. A failed write shows a message
					// and the run goes on to update the drive.
					File.WriteAllText(pathTemp + FILE_NAME_TAMPER_LOG, sb.ToString(), Encoding.UTF8);
				}
				catch
				{
					_ = MessageBox.Show("ログファイルに記録できませんでした。\r\n処理を継続します。", "WOV SSD Information", MessageBoxButton.OK, MessageBoxImage.Hand);
				}

				if (clean)
				{
					try
					{
						// The controller is told whether the drive was clean and given the same
						// timestamp that went into the log.
						ssd.refreshUpdate(true, timeLog);
					}
					catch
					{
					}
				}
				else
				{
					try
					{
						ssd.refreshUpdate(false, timeLog);
					}
					catch
					{
					}
				}

				try
				{
					ssd.afterWrite(pathTemp);
				}
				catch
				{
				}

				if (clean)
				{
					// The final state decides which dialog the timer shows.
					kbnTemper = (int)KBN_MAINWINDOW.SECEED_VERIFY;
				}
				else
				{
					kbnTemper = (int)KBN_MAINWINDOW.FAILED_VERIFY;
				}
			}

			return cond;
		}

		/// <summary>
		/// The Click(bool) helpers share one scheme: true means pressed (blue with white text),
		/// false means released (white with blue text). The MouseLeave handlers read the white text
		/// to keep the pressed look.
		/// </summary>
		private void BtnTamperStartClick(bool flg)
		{
			if (flg == true)
			{
				this.TamperStart.Background = new SolidColorBrush(Colors.Blue);
				this.TamperStart.Foreground = new SolidColorBrush(Colors.White);
			}
			else
			{
				this.TamperStart.Background = new SolidColorBrush(Colors.White);
				this.TamperStart.Foreground = new SolidColorBrush(Colors.Blue);
			}
		}

		private void BtnDriveChangeClick(bool flg)
		{
			if (flg == true)
			{
				this.BtnDriveChange.Background = new SolidColorBrush(Colors.Blue);
				this.BtnDriveChange.Foreground = new SolidColorBrush(Colors.White);
			}
			else
			{
				this.BtnDriveChange.Background = new SolidColorBrush(Colors.White);
				this.BtnDriveChange.Foreground = new SolidColorBrush(Colors.Blue);
			}
		}

		private void BtnCloseClick(bool flg)
		{
			if (flg == true)
			{
				this.BtnClose.Background = new SolidColorBrush(Colors.Blue);
				this.BtnClose.Foreground = new SolidColorBrush(Colors.White);
			}
			else
			{
				this.BtnClose.Background = new SolidColorBrush(Colors.White);
				this.BtnClose.Foreground = new SolidColorBrush(Colors.Blue);
			}
		}

		private void TamperStopClick(bool flg)
		{
			if (flg == true)
			{
				this.TamperStop.Background = new SolidColorBrush(Colors.Blue);
				this.TamperStop.Foreground = new SolidColorBrush(Colors.White);
			}
			else
			{
				this.TamperStop.Background = new SolidColorBrush(Colors.White);
				this.TamperStop.Foreground = new SolidColorBrush(Colors.Blue);
			}
		}

		private void Tamper_Click(object sender, RoutedEventArgs e)
		{
			// 改竄検知呼び出し開始
			this.designButtonDisable(this.BtnClose);
			this.BtnTamperStartClick(true);

			// The drive path is captured on the UI thread and handed to the worker.
			string drvpath = this.ssd.WhatIsDriveLetter(this.ssd.SELECTED_DRIVE);

			DriveInfo driveInfo = new DriveInfo(this.ssd.WhatIsDriveLetter(this.ssd.SELECTED_DRIVE));
			this.VolumeLabelBox.Text = driveInfo.VolumeLabel;
			this.designButtonDisable(this.BtnDriveChange);

			MessageBoxEx mbox;
			// Result is preset to Cancel, so unless the dialog changes it the check does not
			// start.
			mbox = new MessageBoxEx
			{
				Topmost = true,
				TextBlock =
				{
					Inlines =
					{
						"保存容量や動作環境により１時間以上を要する場合があります。\r\n",
						"検査を実行しますか？",
					}
				},
				WindowStartupLocation = WindowStartupLocation.CenterScreen,
				Button = MessageBoxButton.OKCancel,
				Image = MessageBoxImage.Exclamation,
				Result = MessageBoxResult.Cancel,
			};

			mbox.ShowDialog();

			if (mbox.Result == MessageBoxResult.Cancel)
			{
				// Every early return restores the same set of buttons, so the window is never left
				// with all actions disabled.
				this.designButtonEnable(this.TamperStart);
				this.designButtonEnable(this.BtnClose);
				this.designButtonDisable(this.TamperStop);
				this.BtnTamperStartClick(false);

				return;
			}

			// LOG file check
			if (File.Exists(this.ssd.WhatIsDriveLetter(this.ssd.SELECTED_DRIVE) + FILE_NAME_LOG) == false)
			{
				mbox = new MessageBoxEx
				{
					Topmost = true,
					TextBlock =
					{
						Inlines =
						{
							"ファイル『" + FILE_NAME_LOG + "』が見つかりません。\r\n",
							"保存ファイルが無いと検査は出来ません。",
						}
					},
					WindowStartupLocation = WindowStartupLocation.CenterScreen,
					Button = MessageBoxButton.OK,
					Image = MessageBoxImage.Hand,
				};

				mbox.ShowDialog();

				this.designButtonEnable(this.TamperStart);
				this.designButtonEnable(this.BtnClose);
				this.designButtonDisable(this.TamperStop);
				this.BtnTamperStartClick(false);
				return;
			}

			// A log that exists but has no lines is also refused, because the first pass would
			// have nothing to compare.
			if (File.ReadAllLines(this.ssd.WhatIsDriveLetter(this.ssd.SELECTED_DRIVE) + FILE_NAME_LOG).Length == 0)
			{
				mbox = new MessageBoxEx
				{
					Topmost = true,
					TextBlock =
					{
						Inlines =
						{
							"ファイル『" + FILE_NAME_LOG + "』にログが記録されていません。\r\n",
							"保存ファイルが無いと検査は出来ません。",
						}
					},
					WindowStartupLocation = WindowStartupLocation.CenterScreen,
					Button = MessageBoxButton.OK,
					Image = MessageBoxImage.Hand,
				};

				mbox.ShowDialog();

				this.designButtonEnable(this.TamperStart);
				this.designButtonEnable(this.BtnClose);
				this.designButtonDisable(this.TamperStop);
				this.BtnTamperStartClick(false);
				return;
			}

			// The token is taken from the current source; a later Stop cancels exactly this source
			// before replacing it.
			CancellationToken token = tokenSource.Token;
			// Both this assignment and vm below run on the UI thread, so no timer tick can see
			// EXEC before vm is set.
			kbnTemper = (int)KBN_MAINWINDOW.EXEC;

			this.ReadBar.Minimum = 0;
			this.ReadBar.Maximum = 100;
			this.ReadBar.Value = 0;

			this.vm = this.DataContext as ViewModel;
			this.vm.Progress = 0;

			this.InspectionProgress.IsIndeterminate = true;

			this.SelectDrive.IsEnabled = false;
			this.VolumeLabelBox.IsEnabled = false;
			this.VolumeLabelBox.BorderBrush = (SolidColorBrush)new SolidColorBrush(Colors.Gray);
			this.designButtonDisable(this.TamperStart);
			this.designButtonEnable(this.TamperStop);
			this.InspectionProgress.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#143CFA"));

			_ = Task.Run(() =>
			{
				try
				{
					// Any exception from ExecTamper, such as a log line with too few fields,
					// becomes FAILED so that the timer restores the controls.
					_ = ExecTamper(token, drvpath, this.ssd);
				}
				catch
				{
					kbnTemper = (int)KBN_MAINWINDOW.FAILED;
				}
			});
		}

		private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
		}

		/// <summary>
		/// Renames the selected drive's volume after confirmation. Labels longer than 11 characters
		/// are refused, and afterWrite runs even when setting the label failed.
		/// </summary>
		private void Button_Click(object sender, RoutedEventArgs e)
		{
			// volume label変更開始

			this.designButtonDisable(this.TamperStart);
			this.designButtonDisable(this.BtnClose);
			this.BtnDriveChangeClick(true);

			string drvpath = this.ssd.WhatIsDriveLetter(this.ssd.SELECTED_DRIVE);

			DriveInfo driveInfo = new DriveInfo(drvpath);

			var mbox = (new MessageBoxEx
			{
				Topmost = true,
				TextBlock =
				{
					Inlines =
					{
						"\r\nボリュームラベルを変更しますか？",
					}
				},
				WindowStartupLocation = WindowStartupLocation.CenterScreen,
				Button = MessageBoxButton.OKCancel,
				Image = MessageBoxImage.Exclamation,
				Result = MessageBoxResult.Cancel,
			});

			mbox.ShowDialog();

			if (mbox.Result == MessageBoxResult.OK)
			{
				// Length counts UTF-16 characters, so an 11-character label passes whether or not
				// its characters are half-width.
				if (this.VolumeLabelBox.Text.Length > 11)
				{
					mbox = new MessageBoxEx
					{
						Topmost = true,
						TextBlock =
						{
							Inlines =
							{
									"\r\n半角１１文字以内で指定してください。",
							}
						},
						WindowStartupLocation = WindowStartupLocation.CenterScreen,
						Button = MessageBoxButton.OK,
						Image = MessageBoxImage.Hand,
					};

					mbox.ShowDialog();
				}
				else
				{
					try
					{
						this.ssd.beforeWrite(drvpath);
						driveInfo.VolumeLabel = this.VolumeLabelBox.Text;
					}
					catch
					{
						_ = System.Windows.Forms.MessageBox.Show("ボリュームラベルを変更できませんでした。", "Volume Label変更", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
					}

					this.ssd.afterWrite(drvpath);
				}
			}

			// Reloading from the drive makes the box show the label that is actually set, so a
			// failed rename reverts the text. That reload raises TextChanged, which is why
			// BtnDriveChange is disabled last.
			this.VolumeLabelBox.Text = driveInfo.VolumeLabel;
			this.userControl(true);
			this.BtnDriveChangeClick(false);
			this.designButtonEnable(this.TamperStart);
			this.designButtonEnable(this.BtnClose);
			this.designButtonDisable(this.BtnDriveChange);
		}

		private void VolumeLabelBox_KeyDown(object sender, KeyEventArgs e)
		{
			_ = e.Key;
		}

		private void VolumeLabelBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			// Any edit of the label text enables the rename button.
			this.designButtonEnable(this.BtnDriveChange);
		}

		private void userControl(bool ct)
		{
			// Only IsEnabled is toggled; the button colors are left as they are.
			this.TamperStart.IsEnabled = ct;
			this.SelectDrive.IsEnabled = ct;
			this.BtnClose.IsEnabled = ct;
		}

		private void Close_Click(object sender, RoutedEventArgs e)
		{
			this.BtnCloseClick(true);

			// When the tray holds a window in mf, that window is closed instead of this one.
			if (this.notifyIconWrapper.mf != null)
			{
				this.notifyIconWrapper.mf.Close();
			}
			else
			{
				this.Close();
			}

			this.BtnCloseClick(false);
		}

		private void SetUserControlTaskVer(object sender, EventArgs e)
		{
			// Timer state machine. SECEED is idle and re-enables the controls on every tick. EXEC
			// shows the capped progress. The VERIFY states restore the controls and show the
			// result dialog. FAILED restores the controls without a dialog. Both end states return
			// to SECEED.
			if (kbnTemper == (int)KBN_MAINWINDOW.SECEED)
			{
				this.userControl(true);
			}
			else if (kbnTemper == (int)KBN_MAINWINDOW.EXEC)
			{
				this.userControl(false);
				if (addValue > 100)
				{
					addValue = 100;
				}

				this.vm.Progress = (int)addValue;
				this.progress.Content = (int)addValue + " [%]";
			}
			else if (kbnTemper == (int)KBN_MAINWINDOW.SECEED_VERIFY || kbnTemper == (int)KBN_MAINWINDOW.FAILED_VERIFY)
			{
				this.userControl(true);

				// The device info is reloaded because the check updated the drive through
				// refreshUpdate.
				this.SetDeviceInfoData();

				this.designButtonEnable(this.TamperStart);
				this.designButtonEnable(this.BtnClose);
				this.designButtonDisable(this.TamperStop);
				this.VolumeLabelBox.IsEnabled = true;
				this.VolumeLabelBox.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#143CFA"));
				this.InspectionProgress.BorderBrush = (SolidColorBrush)new SolidColorBrush(Colors.Gray);

				this.InspectionProgress.IsIndeterminate = false;

				var mbox = new MessageBoxEx();

				if (kbnTemper == (int)KBN_MAINWINDOW.SECEED_VERIFY)
				{
					mbox.Image = MessageBoxImage.Asterisk;
					mbox.TextBlock.Inlines.Add("\r\n検査が終わりました。異常ありません。\r\n");
				}

				if (kbnTemper == (int)KBN_MAINWINDOW.FAILED_VERIFY)
				{
					mbox.Image = MessageBoxImage.Hand;
					mbox.TextBlock.Inlines.Add("異常が検出されました。\r\n");
					mbox.TextBlock.Inlines.Add("検査結果はSSDのルートフォルダーに以下のファイル名で作成されています。\r\n");
					mbox.TextBlock.Inlines.Add("『" + FILE_NAME_TAMPER_LOG + "』");
				}

				mbox.Topmost = true;
				mbox.WindowStartupLocation = WindowStartupLocation.CenterScreen;
				mbox.Button = MessageBoxButton.OK;

				mbox.ShowDialog();

				this.InspectionProgress.IsIndeterminate = false;

				// Back to the idle state once the dialog has been closed.
				kbnTemper = (int)KBN_MAINWINDOW.SECEED;
			}
			else if (kbnTemper == (int)KBN_MAINWINDOW.FAILED)
			{
				this.userControl(true);

				this.SetDeviceInfoData();

				this.designButtonEnable(this.TamperStart);
				this.designButtonEnable(this.BtnClose);
				this.designButtonDisable(this.TamperStop);
				this.VolumeLabelBox.IsEnabled = true;
				this.VolumeLabelBox.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#143CFA"));
				this.InspectionProgress.BorderBrush = (SolidColorBrush)new SolidColorBrush(Colors.Gray);
				this.InspectionProgress.IsIndeterminate = false;

				kbnTemper = (int)KBN_MAINWINDOW.SECEED;
			}
		}

		private void SetupTimer()
		{
			this._timer = new System.Windows.Threading.DispatcherTimer();
			// Ticks once a second; the Closing handler stops the timer.
			this._timer.Interval = new TimeSpan(0, 0, 1);
			this._timer.Tick += new EventHandler(this.SetUserControlTaskVer);
			this._timer.Start();
			this.Closing += new CancelEventHandler(this.StopTimer);
		}

		private void StopTimer(object sender, CancelEventArgs e)
		{
			this._timer.Stop();
		}

		/// <summary>
		/// A network server root yields its shares. Any other path yields its immediate
		/// subdirectories in brackets followed by its files, without recursing.
		/// </summary>
		public List<string> GetFileList(string path)
		{
			var list = new List<string>();

			if (IsNetworkRoot(path))
			{
				foreach (var share in NetShare.GetNetShares(path))
				{
					list.Add(share.ToString());
				}
			}
			else
			{
				AddlocalPath(list, path);
			}

			return list;
		}

		private static void AddlocalPath(ICollection<string> list, string path)
		{
			foreach (string dir in Directory.GetDirectories(path))
			{
				list.Add("[" + dir + "]");
			}

			foreach (string file in Directory.GetFiles(path))
			{
				list.Add(file);
			}
		}

		private static bool IsNetworkRoot(string path)
		{
			// Matches only a bare server root: "\\host" or "\\host\" match, "\\host\share" does
			// not, and "\\h" does not because at least two name characters are needed.
			return Regex.IsMatch(path, @"^(\\\\[^\\]+([^\\]|\\)$)");
		}

		private void TamperStart_MouseEnter(object sender, MouseEventArgs e)
		{
			this.TamperStart.Foreground = this.GetStatusBrush("#00AAFA");
		}

		private void TamperStart_MouseLeave(object sender, MouseEventArgs e)
		{
			// White text ("#FFFFFFFF") marks the pressed look from the Click(bool) helpers, so
			// hover-leave leaves it unchanged.
			if (this.TamperStart.Foreground.ToString() != "#FFFFFFFF")
			{
				this.TamperStart.Foreground = this.GetStatusBrush("#143CFA");
			}
		}

		private void BtnDriveChange_MouseEnter(object sender, MouseEventArgs e)
		{
			this.BtnDriveChange.Foreground = this.GetStatusBrush("#00AAFA");
		}

		private void BtnDriveChange_MouseLeave(object sender, MouseEventArgs e)
		{
			if (this.BtnDriveChange.Foreground.ToString() != "#FFFFFFFF")
			{
				this.BtnDriveChange.Foreground = this.GetStatusBrush("#143CFA");
			}
		}

		private void TamperStop_MouseEnter(object sender, MouseEventArgs e)
		{
			this.TamperStop.Foreground = this.GetStatusBrush("#00AAFA");
		}

		private void TamperStop_MouseLeave(object sender, MouseEventArgs e)
		{
			if (this.TamperStop.Foreground.ToString() != "#FFFFFFFF")
			{
				this.TamperStop.Foreground = this.GetStatusBrush("#143CFA");
			}
		}

		private void BtnClose_MouseEnter(object sender, MouseEventArgs e)
		{
			this.BtnClose.Foreground = this.GetStatusBrush("#00AAFA");
		}

		private void BtnClose_MouseLeave(object sender, MouseEventArgs e)
		{
			if (this.BtnClose.Foreground.ToString() != "#FFFFFFFF")
			{
				this.BtnClose.Foreground = this.GetStatusBrush("#143CFA");
			}
		}

		private SolidColorBrush GetStatusBrush(string rgb)
		{
			// Accepts "#RRGGBB" or "#AARRGGBB"; a string that cannot be parsed throws here.
			var mycolor = (Color)ColorConverter.ConvertFromString(rgb);
			return new SolidColorBrush(mycolor);
		}
	}
}
