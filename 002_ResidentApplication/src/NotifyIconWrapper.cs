/*
 * Runs a tray icon whose menu either opens the utility window for the first detected drive or
 * copies the files and folders on the clipboard onto a folder that the user picks. A copy first
 * passes drive, USB, clipboard, WOV and network-share checks on the UI thread. ExecCopy then runs
 * on a worker thread while the UI thread pumps messages, and it returns a numeric code that the
 * menu handler turns into a message. During a copy the worker writes to shared state that the UI
 * thread reads once the thread has finished: the log writer, the skipped-path and access-denied
 * buffers, the error path and the log-failure flag. The rest of the file holds a SHA-256 helper,
 * file-watcher and console file-lock routines, and directory-listing helpers.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Shell32;
using SHDocVw;
using System.Management; // 共有情報取得に使用
using System.Linq; // 共有情報取得に使用
using System.Text.RegularExpressions;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Reflection;
using priderio;
using MessageBox = System.Windows.Forms.MessageBox;
using Clipboard = System.Windows.Clipboard;

namespace ResidentApplication
{
    public partial class NotifyIconWrapper : Component
    {
        /// <summary>
        /// コピー時のログ文字列（第一バッファ）
        /// </summary>
        StringBuilder ret;

        /// <summary>
        /// コピー時のログ文字列（第二バッファ）
        /// </summary>
        StringBuilder acs;

        /// <summary>
        /// ログ文字列のフォルダー件数
        /// </summary>
        int retCount;

        /// <summary>
        /// ログ文字列のフォルダー件数
        /// </summary>
        int acsCount;

        /// <summary>
        /// Holds one drive-control object at a time. Each handler creates it, uses it and disposes
        /// it, then sets it back to null before returning, so the field is only non-null during a
        /// single check or a single ExecCopy run.
        /// </summary>
        priderio.ssdControl ssd = null;
        
        /// <summary>
        /// Log writer for a copy, opened in append mode by ExecCopy before any DirectoryCopy call
        /// and closed when the copy ends. DirectoryCopy writes through it without a null check, so
        /// it must be open whenever that method runs.
        /// </summary>
        private StreamWriter fs;
        /// <summary>
        /// Set when a log line or the final Close fails. The menu handler reads it to choose which
        /// text to show for result code 2.
        /// </summary>
        private bool writeFailFlag;
        /// <summary>
        /// Path of the file or folder whose copy failed, reset to empty by ExecCopy. It is shown
        /// after the error text for result code 2.
        /// </summary>
        private string errorFilePath;

        /// <summary>
        /// Non-null while the utility window is open; the Open handler refuses to create a second
        /// window while it is set.
        /// </summary>
        public MainWindow mf;

        /// <summary>
        /// Progress window, shown only while the copy thread is alive and then closed and cleared.
        /// </summary>
        public CopyWindow cf;
        #region ファイルの共有違反を見つける
        // オープンに失敗したファイルの数
        private long failure_file_cnt;
        private FileSystemWatcher watcher;
        #endregion
        private ShellBrowserWindow explorer;
        private ShellFolderView folderView;
        private bool procFlg = false;

        /// <summary>
        /// Cancelled by the Stop menu item. A CancellationTokenSource stays cancelled once Cancel
        /// is called, so every later token that timer1_Tick takes from it is already cancelled.
        /// </summary>
        private CancellationTokenSource tokenSource = new CancellationTokenSource();

        /// <summary>
        /// Only this constructor wires the four menu handlers, creates the two log buffers and
        /// starts the timer. The container overload below does none of this.
        /// </summary>
        public NotifyIconWrapper()
        {
            this.InitializeComponent();

            //右クリックメニューの初期化
            this.toolStripMenuItem_Open.Click += new System.EventHandler(this.toolStripMenuItem_Open_Click);
            // The "copy" menu item (index 0 in the menu) runs toolStripMenuItem_Exec_Click. The
            // menu order set by the designer is Copy 0, Open 1, Stop 2, Exit 3, and
            // EnabledContextMenu depends on these indexes.
            this.toolStripMenuItem_Copy.Click += new System.EventHandler(this.toolStripMenuItem_Exec_Click);
            this.toolStripMenuItem_Exit.Click += new System.EventHandler(this.toolStripMenuItem_Exit_Click);
            this.toolStripMenuItem_Stop.Click += new System.EventHandler(this.toolStripMenuItem_Stop_Click);
            this.notifyIcon1.Text = "右クリックでメニューを表示します";
            ret = new StringBuilder();
            acs = new StringBuilder();
            // A 10 ms interval means timer1_Tick queues a new thread-pool task about 100 times a
            // second. Setting Enabled to true already starts the timer, so the Start call that
            // follows changes nothing.
            this.timer1.Interval = 10;
            this.timer1.Enabled = true;
            this.timer1.Start();
        }

        /// <summary>
        /// Designer-support overload that adds the component to the container and builds the
        /// controls. It leaves the menu handlers unwired, the buffers null and the timer settings
        /// at their defaults.
        /// </summary>
        public NotifyIconWrapper(IContainer container)
        {
            //Windows フォーム デザイナ サポートのために必要です
            container.Add(this);

            this.InitializeComponent();
        }

        #region Importメソッド

        /// <summary>
        /// Declares the Win32 call that attaches a console to the process. The Console calls in
        /// LockFile2 write to a console window only when one exists.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "AllocConsole")]
        private static extern bool AllocConsole();

        [DllImport("user32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        private static extern int ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        /// On success, fills dwTime with the tick count, in milliseconds, of the last keyboard or
        /// mouse input in the session.
        /// </summary>
        [DllImport("User32.dll")]
        private static extern bool GetLastInputInfo(ref LASTINPUTINFO plii);

        #endregion Importメソッド
        #region 構造体

        /// <summary>
        /// ユーザー入力情報構造体.
        /// </summary>
        internal struct LASTINPUTINFO
        {
            /// <summary>
            /// Win32 expects this to hold the size of the structure, 8 bytes for two uint fields,
            /// before GetLastInputInfo is called.
            /// </summary>
            public uint cbSize;
            /// <summary>
            /// Millisecond tick count of the last input, on the same clock as
            /// Environment.TickCount, which lets GetAfkSecond subtract the two values.
            /// </summary>
            public uint dwTime;
        }
        #endregion 構造体
        #region プロパティ

        /// <summary>
        /// Holds the start folder for the destination dialog. The copy handler sets it to the first
        /// drive path, and folderView_SelectionChanged also overwrites it.
        /// </summary>
        public string CurrentFolder
        {
            get { return _CurrentFolder; }
            set { _CurrentFolder = value; }
        }
        private string _CurrentFolder = "";

        #endregion プロパティ
        #region コンテキストメニュー
        /// <summary>
        /// 開くメニューの表示.
        /// </summary>
        /// <param name="sender">オブジェクト.</param>
        /// <param name="e">イベント.</param>
        private void toolStripMenuItem_Open_Click(object sender, EventArgs e)
        {
            string drvpath = String.Empty;

            // Allows a single utility window per tray instance; the check relies on mf going back
            // to null when that window is gone.
            if (this.mf != null) // すでに開いているか
            {
                var ml = new MessageBoxExCopy
                {
                    Topmost = true,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen,
                    Button = MessageBoxButton.OK,
                    Image = MessageBoxImage.Hand
                };
                ml.TextBlock.Inlines.Add("Priderio SSD Utility は既に起動しています。");
                ml.ShowDialog();
                return;
            }

            // The drive object lives only for the checks below, and every exit path disposes it
            // and sets the field back to null.
            ssd = new ssdControl();
            ssd.driveSearch();
            // An empty string means no drive was found; with two or more drives connected, only
            // the first one is used.
            drvpath = ssd.firstDrivePath(); // 最初のドライブパスを選択。（２台以上挿入時の仮措置）

            // Stops here when no drive path was found and tells the user no drive is connected.
            if (drvpath == String.Empty)
            {
                var ml = new MessageBoxExCopy
                {
                    Topmost = true,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen,
                    Button = MessageBoxButton.OK,
                    Image = MessageBoxImage.Hand
                };
                ml.TextBlock.Inlines.Add("WOV SSDが接続されていません。");
                ml.ShowDialog();
                // Disposes the drive object before returning so that a failed check does not leave
                // it held in the shared field.
                ssd.Dispose();
                ssd = null;
                return;
            }

            // ドライブが USB なのに おかしくてクリック出来ない不具合対策の確認
            if (ssd.USBcheck(ssd.WhatIsDriveNo(drvpath)) == false)
            {
                MessageBox.Show("WOV SSDが正常に動作していません。USBポートの変更などをご検討ください。", "WOV SSD USB動作確認", MessageBoxButtons.OK, MessageBoxIcon.Error);
                ssd.Dispose();
                ssd = null;
                return;
            }

            // Released before the window opens; MainWindow gets only the drive path, not this
            // object.
            ssd.Dispose();
            ssd = null;

            // Disables Copy, Open and Exit, and msgType 2 sets the tooltip to the "utility is
            // showing" text. The next line hides those same three items.
            EnabledContextMenu(false, 2); // コンテキストメニューを無効化　ユーティリティ
            EnabledContextMenuUtilityForm(false); // メインフォーム表示中はコンテキストメニュー無効化

            // The drive path is fixed when the window is created, so a drive attached later is not
            // picked up by this window.
            mf = new MainWindow(this, drvpath); // 一つ起動して開けるのは一つのウィンドウ
            mf.Show();
        }

        /// <summary>
        /// 終了選択イベント.
        /// </summary>
        /// <param name="sender">オブジェクト.</param>
        /// <param name="e">イベント.</param>
        private void toolStripMenuItem_Exit_Click(object sender, EventArgs e)
        {
            // Hides the icon before shutdown so that it is removed from the notification area
            // rather than left behind after the process ends.
            this.notifyIcon1.Visible = false;
            // Shuts down the WPF application that hosts this component; the existing comment says
            // this happens even while a worker thread is running.
            System.Windows.Application.Current.Shutdown(); // ワーカースレッド起動中でも強制終了
        }

        /// <summary>
        /// 不一致検査の中断.
        /// </summary>
        /// <param name="sender">オブジェクト.</param>
        /// <param name="e">イベント.</param>
        private void toolStripMenuItem_Stop_Click(object sender, EventArgs e)
        {
            // The default button is No (Button2), so pressing Enter keeps the check running.
            if (MessageBox.Show(
                "不一致検査を中断します。" + "\r\n" + "よろしいですか？", 
                "不一致検査", MessageBoxButtons.YesNo, 
                MessageBoxIcon.Warning,MessageBoxDefaultButton.Button2) == DialogResult.No)
            {
                return;
            }

            // Cancels the static token source on MainWindow, which is shared by every window
            // instance, and then the local one.
            MainWindow.tokenSource.Cancel();

            // Cancels the token source that timer1_Tick takes its tokens from.
            tokenSource.Cancel();
            
            EnabledContextMenu(true);
            // Enabling the menu does not touch index 2, so the Stop item is disabled on its own
            // here.
            contextMenuStrip1.Items[2].Enabled = false; // 中止ボタンを非表示
            MessageBox.Show("不一致検査を中断しました。", "不一致検査", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// コンテキストメニューの有効化・無効化.
        /// </summary>
        /// <param name="enabled">true/false.</param>
        /// <param name="msgType">文字列選択.</param>
        public void EnabledContextMenu(bool enabled, int msgType = 0)
        {
            // With enabled set to false and a msgType other than 0, 1 or 2, the tooltip becomes
            // this empty string.
            string str = "";

            this.notifyIcon1.Text = "右クリックでメニューを表示します";
            if (enabled == false)
            {
                // msgType picks the tooltip text: 0 for copying (the default), 1 for checking, 2
                // for the utility window being open. The tooltip is reset to the right-click hint
                // whenever the menu is enabled.
                if (msgType == 0)
                {
                    str = "コピーしています。コピー中は操作できません。";
                }
                else if (msgType == 1)
                {
                    str = "検査中です。検査中は操作できません。";
                }
                else if (msgType == 2)
                {
                    str = "ユーティリティー表示中は操作できません。";
                }

                // Shows the reason in the tray tooltip, since the disabled items themselves give
                // no explanation.
                this.notifyIcon1.Text = str;
            }
            // Indexes 0, 1 and 3 are Copy, Open and Exit. The Stop item at index 2 is left as it
            // is.
            contextMenuStrip1.Items[0].Enabled = enabled;
            contextMenuStrip1.Items[1].Enabled = enabled;
            contextMenuStrip1.Items[3].Enabled = enabled;
        }

        /// <summary>
        /// Shows or hides the same three items as EnabledContextMenu, which leaves the Stop item as
        /// the only one that can still appear while they are hidden.
        /// </summary>
        public void EnabledContextMenuUtilityForm(bool enabled )
        {
            contextMenuStrip1.Items[0].Visible = enabled;
            contextMenuStrip1.Items[1].Visible = enabled;
            contextMenuStrip1.Items[3].Visible = enabled;
        }

        /// <summary>
        /// Runs on the copy thread. It copies each clipboard entry into selected_path and returns a
        /// code: 0 for success, 1 when the start date could not be stored, 2 for a copy or log
        /// error, 5 or 6 for afterWrite or beforeWrite failures, 7 for a drive that rejects
        /// recording, 8 for a path that is not WOV, and 9 for success with skipped or access-denied
        /// entries. Code 1 can later be replaced by 2 or 5.
        /// </summary>
        private int ExecCopy(string selected_path, StringCollection s_collection)
        {
            // The buffers, counters and error state belong to a single run and are reset here,
            // because the UI thread reads them once this method has returned.
            ret.Clear();
            retCount = 0;
            acs.Clear();
            acsCount = 0;

            int result = 0;

            // Clears the log-failure flag and the error path left by the previous copy.
            writeFailFlag = false;
            errorFilePath = "";

            string logfile;
            StringCollection s = s_collection;    

            // This method owns the shared ssd field for the whole copy and disposes it on every
            // exit path, right before returning.
            ssd = new ssdControl();

            ssd.driveSearch();
            // Checks the chosen destination again on this thread, even though the menu handler
            // already checked it, and returns code 8 if it fails.
            if (ssd.IsThisWOV(selected_path))
            {
                ssd.getIdentifyData(ssd.WhatIsDriveNo(selected_path));
                // An IsThereError value of 2 leads to code 7 and skips all writes.
                if (ssd.IsThereError() != 2) // not sec drv
                {
                    // beforeWrite must succeed before any file is written, and afterWrite is
                    // called only on that path. A failed beforeWrite gives code 6.
                    if (ssd.beforeWrite(selected_path) == true)
                    {
                        // The log sits at the drive root. Substring(0, 3) keeps "X:\", so the log
                        // path has the form "X:\PriderioRecLog.log".
                        logfile = selected_path.Substring(0, 3) + "PriderioRecLog.log";
                        // The start date is recorded only when no log exists yet at the drive
                        // root, that is, on the first copy to this drive.
                        if (!File.Exists(logfile))
                        {
                            // Failing to store the start date sets code 1 but the copy still goes
                            // ahead.
                            if (!ssd.RecStartDate(selected_path))
                                result = 1;
                        }

                        // Opened with append set to true, so each run adds lines after the
                        // existing log entries.
                        fs = new StreamWriter(logfile, true, System.Text.Encoding.UTF8);

                        // Each clipboard entry is passed as a one-element array. The first entry
                        // that returns false stops the loop, so later entries are not copied.
                        foreach (string sList in s)
                        {
                            string[] sArray = new string[] { sList };
                            if (!CopyFilesToDirectory(sArray, selected_path, false, ssd))
                            {
                                result = 2;  // ファイルコピー中にエラーが発生した場合（SSD故障の可能性）
                                break;
                            }
                        }

                        // Closing flushes the buffered log lines, so a failure here means some
                        // lines may not have reached the disk, and the run is reported as a log
                        // write failure.
                        try
                        {
                            fs.Close();
                            fs = null;
                        }
                        catch
                        {
                            // ログを書き切れなかった場合
                            writeFailFlag = true;
                            result = 2;
                        }

                        // Runs after every copy, even a failed one, and code 5 then replaces any
                        // earlier code.
                        if (!ssd.afterWrite(selected_path))
                        {
                            result = 5; // アフターライトに失敗
                        }

                    }
                    else
                    {
                        result = 6; // ビフォーワイトに失敗
                    }
                }
                else
                {
                    result = 7; // セキュアドライブ

                }
            }
            else
            {
                result = 8; // ドライブは検知できているのにWOVじゃない時のエラー。
            }

            // Code 9 is used only for an otherwise clean run (code 0) in which at least one path
            // was skipped or denied.
            if (result == 0)
            {
                // Both lists are trimmed to at most five entries each before the UI thread builds
                // its message from them.
                if (ret.Length != 0 || acs.Length != 0)
                {
                    adjustString();
                    adjustStringAcs();
                    result = 9;
                }
            }

            // Releases the drive object on the worker thread before the code goes back to the
            // waiting UI thread.
            ssd.Dispose();
            ssd = null;

            return result;
        }

        /// <summary>
        /// 既存ファイルを表示し過ぎ時の対策
        /// </summary>
        /// <remarks>
        /// 異常数ファイルを含むドライブをコピー先に指定した際の対策
        /// </remarks>
        private void adjustString()
        {
            // Keeps the first five newline-separated entries of ret and appends the total count.
            // For example, with 7 entries the length becomes the index of the 5th '\n', and the
            // text ends with "7 ..." after a blank line.
            int n = 0;
            int length = ret.Length;

            if (length == 0) return;

            // Counts every newline, so n is the total number of entries, not only the ones cut
            // off.
            for (int i = 0; i < ret.Length; i++)
            {
                if (ret[i] == '\n')
                {
                    n++;
                    // Marks the cut point at the fifth newline. When there are fewer than five,
                    // length keeps the full length and nothing is removed.
                    if (n == 5)
                    {
                        length = i;
                    }
                }
            }
            // Truncates ret at the chosen cut point, dropping the fifth newline and everything
            // after it.
            ret.Length = length;
            // Appends the total count of entries on its own line after a blank line.
            ret.Append("\n\n" + n.ToString() + " 個のフォルダーやファイルはコピーされませんでした。");
        }

        /// <summary>
        /// 読み込み失敗ファイルの場合を考慮
        /// </summary>
        private void adjustStringAcs()
        {
            // Same trimming as adjustString, applied to the access-denied list. For example, 3
            // entries stay whole and the text gets "3 ..." appended.
            int n = 0;
            int length = acs.Length;

            if (length == 0) return;

            // Same newline count and fifth-newline cut point as adjustString, applied to acs.
            for (int i = 0; i < acs.Length; i++)
            {
                if (acs[i] == '\n')
                {
                    n++;
                    if (n == 5)
                    {
                        length = i;
                    }
                }
            }
            // Truncates acs at the cut point in the same way as ret.
            acs.Length = length;
            acs.Append("\n\n" + n.ToString() + " 個のフォルダーやファイルはコピーされませんでした。");
        }

        /// <summary>
        /// Shows a topmost dialog that says a copy is in progress.
        /// </summary>
        private void CopyModalDialog()
        {
            var ml = new MessageBoxExCopy
            {
                Topmost = true,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Button = MessageBoxButton.OK,
                Image = MessageBoxImage.Hand
            };
            ml.TextBlock.Inlines.Add("現在コピー中です。");
            ml.ShowDialog();

        }

        /// <summary>
        /// 実行メニューの表示.
        /// </summary>
        /// <param name="sender">オブジェクト.</param>
        /// <param name="e">イベント.</param>
        private void toolStripMenuItem_Exec_Click(object sender, EventArgs e)
        {
            // Assigned only when the user confirms a destination folder; every read of it is
            // inside that branch.
            int result;
            string errstr = string.Empty;
           
            // The first drive path is used only as the default folder for the dialog and for the
            // USB checks; the copy target is whatever folder the user picks.
            ssd = new ssdControl();
            ssd.driveSearch();
            CurrentFolder = ssd.firstDrivePath(); // 最初のドライブパスを選択。（２台以上挿入時の仮措置）
            ssd.Dispose();
            ssd = null;
          
            // Stops here when no drive was found and tells the user no drive is connected.
            if (CurrentFolder == string.Empty)
            {
                var ml = new MessageBoxExCopy
                {
                    Topmost = true,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen,
                    Button = MessageBoxButton.OK,
                    Image = MessageBoxImage.Hand
                };
                ml.TextBlock.Inlines.Add("WOV SSDが接続されていません。");
                ml.ShowDialog();
                return;
            }

            // ドライブが USB なのに おかしくてクリック出来ない不具合対策の確認

            ssd = new ssdControl();
            // A fresh drive object is created for the USB checks because the previous one has
            // already been disposed.
            ssd.driveSearch();
            // A drive number of 99 stops the copy with the USB-port message; only after this check
            // does the code pass the number to USBcheck.
            if (ssd.WhatIsDriveNo(CurrentFolder) == 99)
            {
                MessageBox.Show("WOV SSDが正常に動作していません。USBポートの変更などをご検討ください。", "WOV SSD USB動作確認", MessageBoxButtons.OK, MessageBoxIcon.Error);
                ssd.Dispose();
                ssd = null;
                return;
            }

            // Passes the drive number to USBcheck and stops with the same USB-port message if it
            // returns false.
            if (ssd.USBcheck(ssd.WhatIsDriveNo(CurrentFolder)) == false)
            {
                MessageBox.Show("WOV SSDが正常に動作していません。USBポートの変更などをご検討ください。", "WOV SSD USB動作確認", MessageBoxButtons.OK, MessageBoxIcon.Error);
                ssd.Dispose();
                ssd = null;
                return;
            }

            ssd.Dispose();
            ssd = null;
            
            // Only a file-drop list, as put there by a copy in Explorer, counts as input. Text or
            // images on the clipboard lead to the "nothing selected" dialog.
            if (Clipboard.ContainsFileDropList() == false) // fileList クリップボードのチェック
            {
                var ml = new MessageBoxExCopy
                {
                    Topmost = true,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen,
                    Button = MessageBoxButton.OK,
                    Image = MessageBoxImage.Hand
                };
                ml.TextBlock.Inlines.Add("ファイルやフォルダーが選択されていません。");
                ml.ShowDialog();
            }
            else
            {

                // The menu is disabled and hidden from here on. Every return path below, and the
                // end of the method, enables it and shows it again.
                var folderBrowserDialog = new FolderBrowserDialog();
                // Disables Copy, Open and Exit and sets the tooltip to the copying text (msgType
                // 0).
                EnabledContextMenu(enabled: false); // コンテキストメニューを無効化 コピー実行
                EnabledContextMenuUtilityForm(enabled: false);
                folderBrowserDialog.Description = "フォルダを選択してください。";
                // Opens the dialog at the detected drive path.
                folderBrowserDialog.SelectedPath = CurrentFolder;
                folderBrowserDialog.ShowNewFolderButton = true;

                //フォルダを選択するダイアログを表示する
                if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
                {
                    var selected_path = folderBrowserDialog.SelectedPath;

                    #region クリップボードからのコピー　同等品ユーティリティで使用可能

                    // Null until the clipboard is read; the read can throw, which is handled
                    // below.
                    StringCollection s_collection = null;

                    result = 0;

                    // A COMException while reading the clipboard ends the copy with the
                    // file-attribute message and restores the menu.
                    try
                    {
                        s_collection = Clipboard.GetFileDropList();
                    }
                    catch (System.Runtime.InteropServices.COMException)
                    {
                        var ml = new MessageBoxExCopy
                        {
                            Topmost = true,
                            WindowStartupLocation = WindowStartupLocation.CenterScreen,
                            Button = MessageBoxButton.OK,
                            Image = MessageBoxImage.Hand
                        };
                        ml.TextBlock.Inlines.Add("この属性のファイルはコピー出来ません。");
                        ml.ShowDialog();
                        folderBrowserDialog.Dispose();
                        EnabledContextMenu(enabled: true); // コンテキストメニューを有効化 コピー中止
                        EnabledContextMenuUtilityForm(enabled: true);
                        return;
                    }

                    // Checks the chosen folder itself, since the user can browse to any drive, not
                    // only the detected one.
                    ssd = new ssdControl();
                    ssd.driveSearch();
                    bool cr = ssd.IsThisWOV(selected_path);
                    ssd.Dispose();
                    ssd = null;
                    // Destinations that are not WOV end the copy with a message, and the menu is
                    // restored.
                    if (cr == false) // WOV 管理外ドライブへのコピー
                    {
                        var ml = new MessageBoxExCopy
                        {
                            Topmost = true,
                            WindowStartupLocation = WindowStartupLocation.CenterScreen,
                            Button = MessageBoxButton.OK,
                            Image = MessageBoxImage.Hand
                        };
                        ml.TextBlock.Inlines.Add("WOV SSD以外のドライブにはコピーできません。");
                        ml.ShowDialog();
                        folderBrowserDialog.Dispose();
                        EnabledContextMenu(enabled: true); // コンテキストメニューを有効化 コピー中止
                        EnabledContextMenuUtilityForm(enabled: true);
                        return;
                    }

                    // The first character of the chosen path is its drive letter, for example 'E'
                    // in "E:\data".
                    char drv = selected_path[0]; // 取り外そうとするドライブレター
                    // Lists every share defined on the machine through WMI so that a destination
                    // drive that is shared on the network can be rejected.
                    using (var search = new ManagementObjectSearcher("SELECT * FROM win32_share"))
                    {
                        var resultss = from ManagementObject x in search.Get().Cast<ManagementObject>()
                                       select new
                                       {
                                           Name = x["Name"],
                                           Path = x["Path"],
                                       };
                        // Only the first character of each share's path is compared with the drive
                        // letter of the destination.
                        foreach (var item in resultss)
                        {
                            char target;
                            // A share with a null or empty path throws here and gets a space as
                            // its letter, so it can never match a drive letter.
                            try
                            {
                                target = item.Path.ToString()[0];
                            }
                            catch (Exception)
                            {
                                target = ' ';
                            }
                            // Skips administrative shares whose name is the letter followed by
                            // "$", such as "E$" for path "E:\". Any other share on the same drive,
                            // such as "Photos" with path "E:\Photos", blocks the copy.
                            if (target + "$" != item.Name.ToString())
                            {
                                if (drv == target)
                                {
                                    var ml = new MessageBoxExCopy
                                    {
                                        Topmost = true,
                                        WindowStartupLocation = WindowStartupLocation.CenterScreen,
                                        Button = MessageBoxButton.OK,
                                        Image = MessageBoxImage.Hand
                                    };
                                    ml.TextBlock.Inlines.Add("ネットワーク共有されているのでコピー出来ません。");
                                    ml.ShowDialog();
                                    folderBrowserDialog.Dispose();
                                    EnabledContextMenu(enabled: true); // コンテキストメニュー有効化 実行終了
                                    EnabledContextMenuUtilityForm(enabled: true);
                                    return;
                                }
                            }
                        }
                    }

                    // The lambda writes to the local result. The UI thread reads result only after
                    // IsAlive turns false.
                    Thread copyThread = new Thread(() =>
                    {
                        result = ExecCopy(selected_path, s_collection);
                    });

                    // The thread starts before the progress window is shown, so the copy is
                    // already under way when the window appears.
                    copyThread.Start();
                    cf = new CopyWindow();
                    cf.Show();
                    // Keeps the message loop running so the progress window and the tray stay
                    // responsive while the UI thread waits; the loop ends once the worker has
                    // returned.
                    while (copyThread.IsAlive == true)
                        System.Windows.Forms.Application.DoEvents();

                    // Closes the progress window once the copy thread has finished.
                    cf.Close();
                    cf = null;

                    // Starts with the information icon, and the error codes switch it to Hand
                    // further down.
                    var ml2 = new MessageBoxExCopy
                    {
                        Topmost = true,
                        WindowStartupLocation = WindowStartupLocation.CenterScreen,
                        Button = MessageBoxButton.OK,
                        Image = MessageBoxImage.Asterisk
                    };

                    // Every code ExecCopy can return has a message.
                    switch (result)
                    {
                        case 0: errstr = "コピーが終わりました。" + "\r\n"; break;
                        case 1: errstr = "SSDに記録開始日を保存できませんでした。"; break;
                        // Writing to the log and copying files share one code. The flag tells them
                        // apart, and only a copy failure shows the failed path.
                        case 2:
                            if (writeFailFlag == true)
                                errstr = "記録ログの書き込み中にエラーが発生しました。";
                            else
                                errstr = "コピー中にエラーが発生しました。" + "\r\n" + errorFilePath;
                            break;
                        case 5: errstr = "コピー先ドライブが見つかりませんでした(記録後)。"; break;
                        case 6: errstr = "コピー先ドライブが見つかりませんでした(記録前)。"; break;
                        case 7: errstr = "指定したドライブには記録できません。"; break;
                        case 8: errstr = "WOV SSD以外のドライブにはコピーできません。"; break;
                        case 9: errstr = "コピーが終わりました。" + "\r\n" + "\r\n"; break;
                    }

                    // Codes 0 and 1 and 5 to 8 use the WPF dialog. Codes 2 and 9 use a WinForms
                    // message box, which can show the long multi-line lists.
                    switch (result)
                    {
                        case 0:
                            ml2.TextBlock.Inlines.Add(errstr);
                            ml2.ShowDialog();
                            break;
                        case 1:
                        case 5:
                        case 6:
                        case 7:
                        case 8:
                            ml2.Image = MessageBoxImage.Hand;
                            ml2.TextBlock.Inlines.Add(errstr);
                            ml2.ShowDialog();
                            break;
                        // The Form is never shown. Its TopMost changes do not affect the message
                        // box, which opens without an owner window.
                        case 2:
                            // A temporary form wrapped in using, so it is disposed once the
                            // message box closes.
                            using (Form WSIForm = new Form())
                            {
                                WSIForm.TopMost = true;
                                System.Windows.Forms.MessageBox.Show(errstr, "WOV SSD Information",
                                    MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                                WSIForm.TopMost = false;
                            }
                            break;
                        // Both lists were already trimmed by adjustString and adjustStringAcs, so
                        // each shows at most five entries plus the total count.
                        case 9:
                            // Entries that already existed at the destination, listed as
                            // destination paths for folders and their files and as source paths
                            // for single files.
                            if (ret.Length != 0)
                            {
                                errstr += "以下のフォルダーやファイルは既にSSDに存在します。" + "\r\n";
                                errstr += "\r\n";
                                errstr += ret.ToString();
                            }

                            // Sources that were refused with UnauthorizedAccessException.
                            if (acs.Length != 0)
                            {
                                errstr += "\r\n";
                                errstr += "\r\n";
                                errstr += "以下のファイルへのアクセス権限がないためコピー出来ませんでした。" + "\r\n";
                                errstr += "\r\n";
                                errstr += acs.ToString();
                            }

                            using (Form WSIForm = new Form())
                            {
                                WSIForm.TopMost = true;
                                System.Windows.Forms.MessageBox.Show(errstr, "WOV SSD Information",
                                    MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                                WSIForm.TopMost = false;
                            }
                            break;
                    }
                    #endregion
                }
                // Disposes the dialog on both the OK and the Cancel paths; the early returns above
                // dispose it themselves.
                folderBrowserDialog.Dispose();
            }
            // Shows and enables the menu again after a finished or cancelled copy, and also after
            // the "nothing selected" dialog.
            EnabledContextMenu(enabled: true); // コンテキストメニューを有効化 コピー中止
            EnabledContextMenuUtilityForm(enabled: true);
        }
        #endregion コンテキストメニュー

        /// <summary>
        /// タスクトレイのダブルクリックイベント（未使用）
        /// </summary>
        /// <param name="sender">オブジェクト.</param>
        /// <param name="e">イベント.</param>
        private void notifyIcon1_DoubleClick(object sender, EventArgs e)
        {
        }

        #region    デバイスのチェックコントロールの処理

        /// <summary>
        /// 不一致検査(未使用) 
        /// </summary>
        public void OnExitDeviceCheckerNotify()
        {
        }

        #endregion デバイスのチェックコントロールの処理

        /// <summary>
        /// ファイルの共有違反を見つける
        /// </summary>
        /// <param name="source">イベント発生オブジェクト.</param>
        /// <param name="e">ファイルシステムイベント引数.</param>
        void watcher_Changed(Object source, FileSystemEventArgs e)
        {
            // Created and Deleted events end here; only Changed events lead on to DirFileLock.
            switch (e.ChangeType)
            {
                case WatcherChangeTypes.Created:
                case WatcherChangeTypes.Deleted:
                case WatcherChangeTypes.Created | WatcherChangeTypes.Deleted:                    
                    break;

                // A Changed event on a path hands it to DirFileLock, which treats files and
                // directories differently.
                case WatcherChangeTypes.Changed:
                    DirFileLock(e.FullPath);
                    break;
            }
        }

        void watcher_Renamed(object source, RenamedEventArgs e)
        {
        }
        /// <summary>
        /// Directories become the process-wide current directory, while files are opened on a
        /// thread-pool task. Any exception, such as a path that has already gone, is swallowed.
        /// </summary>
        private void DirFileLock(String aPath)
        {
            try
            {
                // ディレクトリの場合は、カレントディレクトリを変更する
                if (File.GetAttributes(aPath).HasFlag(FileAttributes.Directory))
                {
                    // Changes the current directory for the whole process, which affects every
                    // relative path that any thread resolves afterwards.
                    Directory.SetCurrentDirectory(aPath);
                    return;
                }
                else // ファイルの場合は、読取りロックして保持し続ける
                {
                    // Runs the console-driven lock routine on a thread-pool task and does not wait
                    // for it.
                    Task.Run(() => LockFile2(aPath));
                }
            }
            catch (Exception ex)
            {
                // Discards any exception, so a missing or unreadable path gives no result and no
                // message.
                return;
            }
        }

        /// <summary>
        /// Opens the file read-only while allowing other readers, then locks its full length, from
        /// byte 0 to Length.
        /// </summary>
        private void LockFile(String aPath)
        {
            // ファイルを開く
            FileStream fs = new FileStream(aPath, FileMode.Open, FileAccess.Read, FileShare.Read);

            // 1秒ごとに発火するDispatcherTimerを生成する
            var time = new DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(1)
            };

            // タイマーを開始する
            time.Start();

            // ファイルをロックする
            fs.Lock(0, fs.Length);

            // Closing the stream releases both the lock and the handle, so the lock lasts only
            // between Lock and Close.
            fs.Close();

            return;
        }

        /// <summary>
        /// ファイルを開き、コンソール操作で一部をロック・アンロックする
        /// </summary>
        /// <param name="aPath">対象ファイルのパス.</param>
        private void LockFile2(String aPath)
        {
            // UnicodeEncoding is UTF-16 little-endian, with 2 bytes per character here, and
            // GetByteCount does not count a byte-order mark.
            UnicodeEncoding uniEncoding = new UnicodeEncoding();
            string lastRecordText = "The last processed record number was: ";
            // The prefix has 38 characters, so textLength is 76 bytes, and the record number is
            // expected to start at byte 76.
            int textLength = uniEncoding.GetByteCount(lastRecordText);
            int recordNumber = 13;
            // The number 13 gives "13", which is 4 bytes. L and U below work on the 4 bytes that
            // start at offset 75.
            int byteCount = uniEncoding.GetByteCount(recordNumber.ToString());

            try
            {
                string tempString;
                // Opened read-only while allowing other readers. Any exception in the whole
                // routine ends in the catch at the bottom, which counts a failed file.
                using (FileStream fileStream = new FileStream(aPath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    // 空のファイルには初期レコードを書き込む
                    if (fileStream.Length == 0)
                    {
                        tempString = lastRecordText + recordNumber.ToString();
                        fileStream.Write(uniEncoding.GetBytes(tempString), 0, uniEncoding.GetByteCount(tempString));
                    }

                    // Starts at 'R' so that the loop runs at least once; the loop ends when it
                    // becomes 'X'.
                    char consoleInput = 'R';
                    // Sized to the file length at open time, and each R reads exactly that many
                    // bytes.
                    byte[] readText = new byte[fileStream.Length];

                    // Asks the console for commands on each pass and exits on an empty line or on
                    // any letter other than R, W, L or U.
                    while (consoleInput != 'X')
                    {
                        Console.Write("\nEnter 'R' to read, 'W' to write, 'L' to lock, 'U' to unlock, anything else to exit: ");
                        // Only the first character counts, in upper case, so "read" and "r" both
                        // act as R.
                        if ((tempString = Console.ReadLine()).Length == 0)
                        {
                            break;
                        }
                        consoleInput = char.ToUpper(tempString[0]);

                        switch (consoleInput)
                        {
                            case 'R':
                                try
                                {
                                    // Seeks to the start and decodes the whole buffer as UTF-16
                                    // before parsing the number.
                                    fileStream.Seek(0, SeekOrigin.Begin);
                                    fileStream.Read(readText, 0, (int)fileStream.Length);
                                    tempString = new string(uniEncoding.GetChars(readText, 0, readText.Length));
                                    Console.WriteLine(tempString);
                                    // The number starts two characters after the first ':', which
                                    // skips the colon and the space. For "...was: 13" this gives
                                    // 13.
                                    recordNumber = int.Parse(tempString.Substring(tempString.IndexOf(':') + 2));
                                }
                                catch (IOException ioe)
                                {
                                    Console.WriteLine("{0}: The read operation could not be performed because the specified part of the file is locked.", ioe.GetType().Name);
                                }
                                break;

                            case 'W':
                                try
                                {
                                    // Seeks to the number's byte offset, reads and increments it,
                                    // then writes the new value at the same offset.
                                    fileStream.Seek(textLength, SeekOrigin.Begin);
                                    fileStream.Read(readText, textLength - 1, byteCount);
                                    tempString = new string(uniEncoding.GetChars(readText, textLength - 1, byteCount));
                                    recordNumber = int.Parse(tempString) + 1;
                                    fileStream.Seek(textLength, SeekOrigin.Begin);
                                    fileStream.Write(uniEncoding.GetBytes(recordNumber.ToString()), 0, byteCount);
                                    fileStream.Flush();
                                    Console.WriteLine("Record has been updated.");
                                }
                                catch (IOException ioe)
                                {
                                    Console.WriteLine("{0}: The write operation could not be performed because the specified part of the file is locked.", ioe.GetType().Name);
                                }
                                break;

                            case 'L':
                                try
                                {
                                    // Locks the 4-byte range that starts at 75. Locking a range
                                    // that is already locked throws IOException, which is reported
                                    // as "already locked".
                                    fileStream.Lock(textLength - 1, byteCount);
                                    Console.WriteLine("The specified part of file has been locked.");
                                }
                                catch (IOException ioe)
                                {
                                    Console.WriteLine("{0}: The specified part of file is already locked.", ioe.GetType().Name);
                                }
                                break;

                            case 'U':
                                try
                                {
                                    // Unlocks the same range; unlocking a range this process does
                                    // not hold throws IOException, which is reported here.
                                    fileStream.Unlock(textLength - 1, byteCount);
                                    Console.WriteLine("The specified part of file has been unlocked.");
                                }
                                catch (IOException ioe)
                                {
                                    Console.WriteLine("{0}: The specified part of file is not locked by the current process.", ioe.GetType().Name);
                                }
                                break;

                            // Any other letter sets 'X', which ends the loop.
                            default:
                                consoleInput = 'X';
                                break;
                        }
                    }

                    // ファイルを開いたまま保持する
                    var time = new DispatcherTimer
                    {
                        Interval = TimeSpan.FromSeconds(1)
                    };
                    time.Start();
                    while (true)
                    {
                        time.Stop();
                    }
                }
            }
            catch (Exception)
            {
                // The counter and the console lines record each file that could not be opened or
                // processed, together with its path.
                failure_file_cnt++;
                Console.WriteLine("オープン失敗ファイル数：[" + failure_file_cnt.ToString() + "]");
                Console.WriteLine("\u3000⇒⇒ ファイル名：[" + aPath + "]");
            }
        }

        /// <summary>フォルダービューのフォーカス・選択処理</summary>
        void folderView_SelectionChanged()
        {
            // Collects the focused path, the selection count and each selected path as display
            // strings.
            var items = new List<string>();
            // 現在表示中のアイテム
            Shell32.FolderItem item = folderView.FocusedItem;
            // With no focused item nothing changes, not even the selection part.
            if (item == null) return;
            items.Add("フォーカス: " + item.Path);
            // The focused item's path becomes CurrentFolder first; FillSelectionList then
            // overwrites it with each string in turn.
            CurrentFolder = item.Path;
            // Each COM item is released as soon as its Path has been read; the same variable is
            // then reused for the selected items.
            System.Runtime.InteropServices.Marshal.ReleaseComObject(item);
            // 選択アイテム
            FolderItems selection = folderView.SelectedItems();
            items.Add("選択数: " + selection.Count);
            // Works through the selection by index from 0 to Count - 1, releasing each item after
            // its path has been copied.
            for (int i = 0; i < selection.Count; i++)
            {
                item = selection.Item(i);
                items.Add(i + ": " + item.Path);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(item);
            }
            System.Runtime.InteropServices.Marshal.ReleaseComObject(selection);
            // リストビューに追加
            FillSelectionList(items);
        }

        /// <summary>
        /// Assigns each string to CurrentFolder in turn, so the property ends up holding the last
        /// one. For a focus on "C:\a" with one selected item, that is "0: " followed by the
        /// selected path.
        /// </summary>
        private void FillSelectionList(IEnumerable<string> items)
        {
            foreach (var item in items)
            {
                CurrentFolder = item;
            }
        }
        /// <summary>
        /// Copies each source into destDir under its own file or folder name. Access-denied sources
        /// are recorded in acs and skipped, while any other exception stores the destination path
        /// and stops the loop. It returns false once a copy fails.
        /// </summary>
        public bool CopyFilesToDirectory(string[] sourceFiles, string destDir, bool move, ssdControl ssd)
        {
            bool flg=true;
            foreach (string source in sourceFiles)
            {
                // For "C:\work\photos" this gives "photos"; for a drive root such as "D:\" it
                // gives an empty string, so destFile is destDir itself.
                string fileName = Path.GetFileName(source);
                // For destDir "E:\backup" the result is "E:\backup\photos".
                string destFile = Path.Combine(destDir, fileName);

                try
                {           
                   // A false result, which already carries its error path or log flag, stops any
                   // further sources.
                   flg = DirectoryCopy(source, destFile, destDir, ssd);
                   if (flg == false) break;
                }
                catch (UnauthorizedAccessException ue)
                {
                    // 管理者権限がないディレクトリの場合
                    acs.Append(source + "\n");
                    // Counts the access-denied source; the loop goes on with the next one.
                    acsCount++;
                }
                catch (Exception)
                {
                    // コピー元が消えた、読めないなどの場合はコピーエラーとして止める
                    errorFilePath = destFile;
                    // Any exception other than access denied is treated as a copy error, after
                    // errorFilePath has been set to the destination path.
                    flg = false;
                    break;
                }
            }

            return flg;
        }
        
        /// <summary>
        /// ディレクトリ丸ごとコピー関数 システム権限のディレクトリはエラーとなる
        /// </summary>
        /// <param name="sourcePath">コピー元パス</param>
        /// <param name="destinationPath">>コピー先パス</param>
        public bool DirectoryCopy(string sourcePath, string destinationPath, string selected_path, ssdControl ssd)
        {
            // Counts failed copy attempts for the current file; it is reset to 0 before each file.
            int retry;

            //コピー先のディレクトリがなければ作成する
            DirectoryInfo sourceDirectory = new DirectoryInfo(sourcePath);
            DirectoryInfo destinationDirectory = new DirectoryInfo(destinationPath);        
            
            // For a directory source, the destination folder is created and logged, or recorded in
            // ret when it already exists.
            if((File.GetAttributes(sourcePath) & FileAttributes.Directory) == FileAttributes.Directory)
            { 
               // Creation and the copying of attributes share one try, so a failure of either one
               // stops the whole copy with this path.
               if (destinationDirectory.Exists == false)
                {
                    try
                    {
                        destinationDirectory.Create();
                        // Copies the source folder's attributes, such as Hidden or ReadOnly, onto
                        // the new destination folder.
                        destinationDirectory.Attributes = sourceDirectory.Attributes;
                    }
                    catch
                    {
                        errorFilePath = destinationPath;
                        return false;
                    }
                    // The log line is the time, the path without its first two characters (the
                    // drive letter and colon), and an empty hash field, for example
                    // "...|\backup\photos|".
                    fs.WriteLine(DateTime.Now.ToString() + "|" + destinationPath.Substring(2,destinationPath.Length-2) + "|");
                }
                else
                {
                    // バッファリング対象
                    ret.Append(destinationPath + "\n");
                    // Counts the skipped existing folder; its files and subfolders are still
                    // processed below.
                    retCount++;
                }
            }

            // The same directory test is run again; the directory branch then handles files and
            // subfolders, and the else branch copies a single file.
            if((File.GetAttributes(sourcePath) & FileAttributes.Directory) == FileAttributes.Directory)
            {
                //コピー先のディレクトリにファイルがなければコピーする
                foreach (FileInfo fileInfo in sourceDirectory.GetFiles())
                {
                    // Builds the destination path of each file in the current folder.
                    string checkPath = destinationDirectory.FullName + @"\" + fileInfo.Name;
                    // Existing files are never overwritten; they are added to ret instead.
                    if (File.Exists(checkPath) == false)
                    {
                        retry = 0;
                        bool handle_flg = false;

                        // Access denied stops retrying at once. Other errors retry with 1 ms
                        // pauses: the check retry++ < 10 allows 10 retries, 11 attempts in all,
                        // before the path is reported.
                        while (true)
                        {
                            try
                            {
                                fileInfo.CopyTo(@checkPath, true);
                            }
                            catch (UnauthorizedAccessException ue)
                            {
                                acs.Append(sourcePath + @"\" + fileInfo.Name + "\n");
                                acsCount++;
                                // Marks the file so that no log line is written for it.
                                handle_flg = true; // ファイルのコピーを行ってはいけない
                            }
                            catch (Exception en)
                            {
                                // 失敗したらリトライ
                                if (retry++ < 10)
                                {
                                    // Sleeps 1 ms between attempts, and continue repeats the copy.
                                    Thread.Sleep(1);
                                    continue;
                                }
                                else
                                {
                                    errorFilePath = checkPath;
                                    return false;
                                }
                            }
                            // Reached after a successful copy or an access-denied catch; it leaves
                            // the retry loop.
                            break;
                        }

                        // Hashes the copied destination file. When the copy was denied the file
                        // does not exist and the hash is empty.
                        string inside_check = GetHashData(checkPath);                        
                        if (handle_flg == false)
                        {
                            try
                            {
                                // File lines carry the SHA-256 text of the destination copy in the
                                // third field.
                                fs.WriteLine(DateTime.Now.ToString() + "|" + checkPath.Substring(2, checkPath.Length - 2) + "|" + inside_check);
                            }
                            catch (Exception e)
                            {
                                // A failed log write stops the copy and is reported as a log error
                                // rather than a copy error.
                                writeFailFlag = true;
                                return false;
                            }
                        }

                    }
                    else
                    {
                        // Records the destination path of the existing file, which is left
                        // untouched.
                        ret.Append(checkPath + "\n");
                        retCount++;
                    }
                }

                //コピー元のディレクトリにあるディレクトリについて、再帰的に呼び出す
                foreach (DirectoryInfo directoryInfo in sourceDirectory.GetDirectories())
                {
                    try
                    {
                        // A false result from a subfolder passes straight up, which ends the copy
                        // of every remaining folder.
                        if(!DirectoryCopy(directoryInfo.FullName, destinationDirectory.FullName + @"\" + directoryInfo.Name, selected_path, ssd))
                            return false;
                    }
                    catch (UnauthorizedAccessException ue)
                    {
                        // 管理者権限がないディレクトリの場合
                        acs.Append(directoryInfo.FullName + "\n");
                        // An inaccessible subfolder is recorded and skipped, and its siblings are
                        // still copied.
                        acsCount++;
                    }
                }

            }
            else
            {
                // Single-file source: skipped and recorded in ret when the destination already
                // exists.
                if (File.Exists(@destinationPath) == false)
                {
                    FileInfo ths_file = new FileInfo(sourcePath);
                    string dest = @destinationPath;
                    retry = 0;
                    bool handle_flg = false;

                    while (true)
                    {
                        try
                        {
                            // Same retry rule as the folder case: access denied breaks at once,
                            // other errors allow 11 attempts.
                            ths_file.CopyTo(dest, true);
                        }
                        catch (UnauthorizedAccessException ue)
                        {
                            acs.Append(sourcePath + "\n");
                            acsCount++;
                            handle_flg = true; // ファイルのコピーを行ってはいけない
                        }
                        catch (Exception en)
                        {
                            // Ten retries with 1 ms pauses, then the destination path is reported
                            // and the method returns false.
                            if (retry++ < 10)
                            {
                                Thread.Sleep(1);
                                continue;
                            }
                            else
                            {
                                errorFilePath = dest;
                                return false;
                            }
                        }
                        break;
                    }

                    // For a single file the hash comes from the source path, not from the copy.
                    string inside_check = GetHashData(sourcePath);
                    if (handle_flg == false)
                    {
                        try
                        {
                            // Same log format as above, with the drive letter and colon removed
                            // from the destination path.
                            fs.WriteLine(DateTime.Now.ToString() + "|" + dest.Substring(2, dest.Length - 2) + "|" + inside_check);
                        }
                        catch (Exception ef)
                        {
                            writeFailFlag = true;
                            return false;
                        }
                    }
                }
                else
                {
                    // For an existing single file, ret receives the source path rather than the
                    // destination path.
                    ret.Append(sourcePath + "\n");
                    retCount++;
                }
            }

            // Reaching this line means no error stopped the copy; skipped and denied items alone
            // still give true.
            return true;
        }

        /// <summary>
        /// アイドル状態の検査.
        /// </summary>
        /// <param name="token">キャンセルトークン.</param>
        private int ExecIdleCheck(CancellationToken token)
        {
            // Always returns 0 and never reads the token.
            return 0;
        }

        /// <summary>
        /// ユーザー入力情報取得関数.
        /// </summary>
        /// <param name="lastInputInfo">最終入力情報.</param>
        /// <returns>最終入力時間.</returns>
        private long GetAfkSecond(LASTINPUTINFO lastInputInfo)
        {
            // The structure is passed by ref so that the API can fill in dwTime.
            GetLastInputInfo(ref lastInputInfo);

            // Subtracts the last-input tick from the current tick and divides by 1000. For
            // example, (125000 - 65000) / 1000 = 60 seconds.
            return (Environment.TickCount - (long)lastInputInfo.dwTime) / 1000;
        }

        /// <summary>
        /// タイマー処理.
        /// </summary>
        /// <param name="sender">オブジェクト.</param>
        /// <param name="e">イベント.</param>
        private void timer1_Tick(object sender, EventArgs e)
        {
            #region キャンセルトークン

            // Takes a token from the shared source. Once Stop has been clicked, every token taken
            // here is already cancelled.
            CancellationToken token = tokenSource.Token;
            // Starts a thread-pool task on each tick and never awaits or stores it.
            var my_task = Task.Run(() => ExecIdleCheck(token));

            #endregion キャンセルトークン

        }

        /// <summary>
        /// Returns the SHA-256 of the file as uppercase hex pairs joined by '-', which is 95
        /// characters for 32 bytes. It returns an empty string if the file does not exist or if
        /// hashing throws.
        /// </summary>
        public static string GetHashData(string path)
        {
            string str = "";
            // A missing file gives an empty hash field in the log instead of an exception.
            if (!File.Exists(path))
            {
                return "";
            }
            // Path.Combine returns the second argument as it is when that argument is rooted, so
            // absolute paths are opened directly and relative ones resolve against the folder of
            // the executing assembly. FileShare.ReadWrite allows the file to be open elsewhere for
            // writing.
            using (FileStream fileStream = new FileStream(
                    Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), @path),
                    FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (StreamReader sr = new StreamReader(fileStream))
                {
                    // Creates the SHA-256 hasher, which then reads the file stream directly.
                    SHA256 sha256 = SHA256.Create();
                    try
                    {
                        // Hashes the whole stream from its current position, which is the start of
                        // a newly opened file.
                        str = (BitConverter.ToString(sha256.ComputeHash(fileStream)));
                    }
                    catch
                    {
                        str = "";
                    }
                }
            }

            return str;
        }

        /// <summary>
        /// ローカルパスと、共有名も出力する
        /// </summary>
        /// <param name="path">Path 配下の全ファイルとディレクトリの一覧</param>
        /// <returns></returns>
        public List<string> GetFileList(string path)
        {
            // Collects share entries for a server root, or the immediate folders and files of a
            // local path.
            List<string> list = new List<string>();
            // Only a bare server path such as "\\server" counts as a network root; a path with a
            // share below it is listed as local.
            if (IsNetworkRoot(path))
            {
                var shareInfos = NetShare.GetNetShares(path);
                foreach (var info in shareInfos)
                {
                    list.Add(info.ToString());
                }
            }
            else
            {
                // Not recursive: only the direct children of path are listed.
                AddlocalPath(list, path);
            }

            return list;
        }

        /// <summary>
        /// ローカルパスのアイテムを取得する
        /// </summary>
        /// <param name="list">アイテムの追加先</param>
        /// <param name="path">取得するパス</param>
        private static void AddlocalPath(ICollection<string> list, string path)
        {
            // 下位のディレクトリを探す
            foreach (var subDirectory in Directory.GetDirectories(path))
            {
                // Folders come first, in brackets, for example "[C:\data\sub]", so they can be
                // told apart from the files that follow.
                list.Add("[" + subDirectory + "]");
            }

            // 下位のファイルを探す
            foreach (var file in Directory.GetFiles(path))
            {
                // Files follow the folders, without brackets.
                list.Add(file);
            }
        }

        /// <summary>
        /// ネットワークサーバーのルートかどうか。
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private static bool IsNetworkRoot(string path)
        {
            // Needs two backslashes, at least two characters, and at most one trailing backslash:
            // "\\server" and "\\server\" match, while "\\server\share" and "\\a" do not.
            return Regex.IsMatch(path, @"^(\\\\[^\\]+([^\\]|\\)$)");
        }

    }
}
