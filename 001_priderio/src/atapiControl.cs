using System;
using System.Runtime.InteropServices;

namespace priderio
{
  /// <summary>atapiControlクラス</summary>
  public class atapiControl :
    IDisposable
  {
    private const int MAX_DRIVE = 5;

    /// <summary>
    /// CharSet.Auto binds to CreateFileW on NT-family Windows, so the device path is passed as
    /// UTF-16.
    /// </summary>
    [DllImport("kernel32.dll", EntryPoint = "CreateFile",
    CharSet = CharSet.Auto)]
    private static extern nint CreateFile(
    string lpFileName,
    DesiredAccess dwDesiredAccess,
    ShareMode dwShareMode,
    int lpSecurityAttributes,
    CreationDisposition dwCreationDisposition,
    FlagsAndAttributes dwFlagsAndAttributes,
    nint hTemplateFile
    );

    [DllImport("kernel32.dll", EntryPoint = "CloseHandle",
    CharSet = CharSet.Auto)]
    private static extern void CloseHandle (
    nint handle             // handle to object
    );

    [DllImport("kernel32.dll", EntryPoint = "FormatMessage", SetLastError = false)]
    private static extern UInt32 FormatMessage(
      UInt32 dwFlags,
      nint lpSource,
      UInt32 dwMessageId,
      UInt32 dwLanguageId,
      System.Text.StringBuilder lpBuffer,
      int nSize,
      nint Arguments);

    /// <summary>
    /// SetLastError is true, so Marshal.GetLastWin32Error gives this call's error right after it
    /// fails.
    /// </summary>
    [DllImport("Kernel32.dll", SetLastError = true)]
    static extern bool
      DeviceIoControl(
      nint hDevice,
      uint dwIoControlCode,
      nint lpInBuffer,
      uint nInBufferSize,
      nint lpOutBuffer,
      uint nOutBufferSize,
      ref uint lpBytesReturned,
      nint lpOverlapped
      );

    private const int CMD_TIMEOUT = 420;
    /// <summary>
    /// An int is compared with nint by widening, so -1 matches an all-ones handle on both 32-bit
    /// and 64-bit.
    /// </summary>
    private const int INVALID_HANDLE_VALUE = -1;
    private const int SENSE_BUF_LEN = 32; /// センス・バッファの長さ
    private const int STRING_BUF_LEN = 255;
    private const Byte CDB12GENERIC_LEN = 12;
    private const int CDB_APL_LEN = 16; /// アプリ用CDBにおけるCDBのバイト長
    private const int SECTOR_DEFAULT = 65536;      /// 1セクタの大きさ（バイト）
    private const int SEARCH_DRIVE = 30;

    // Used to SENSE code
    private const int GOOD_CONDITION = 0x00;
    private const int ERROR_CONDITION = 0x01;
    private const int CHECK_CONDITION = 0x02;
    private const int UNKNOWN_CONDITION = 0x03;
    private const uint FORMAT_MESSAGE_FROM_SYSTEM = 0x00001000;

    // SendCommandのデータ転送方向
    public const Byte SCSI_IOCTL_DATA_OUT = 0;         /// ホストからドライブへ
    public const Byte SCSI_IOCTL_DATA_IN = 1;          /// ドライブからホストへ
    public const Byte SCSI_IOCTL_DATA_UNSPECIFIED = 2; /// データ転送なし

    /// <summary>CreateFile関数　dwDesiredAccess引数。ファイルまたはデバイスへのアクセスの種類を定義</summary>
    private enum DesiredAccess : uint
    {
      SYNCHRONIZE = 0x00100000,     // 他のスレッドが終了するのを待機
      GENERIC_READ = 0x80000000,    /// オブジェクトに、読み込みアクセス許可
      GENERIC_WRITE = 0x40000000,   /// オブジェクトに、書き込みアクセス許可
      GENERIC_EXECUTE = 0x20000000, /// オブジェクトに、実行アクセス許可
      GENERIC_ALL = 0x10000000,     /// オブジェクトに、全てのアクセス許可
    }

    /// <summary>CreateFile関数　dwShareMode引数。ファイルまたはデバイスの共有のタイプ定義</summary>
    private enum ShareMode : uint
    {
      FILE_SHARE_READ = 0x00000001,   /// オブジェクトを開いているときに, 読み込みアクセスの共有
      FILE_SHARE_WRITE = 0x00000002,  /// オブジェクトを開いているときに, 書き込みアクセスの共有
      FILE_SHARE_DELETE = 0x00000004,
      FILE_SHARE_VALID_FLAGS = 0x00000007, /// 量的関係が不明
    }

    /// <summary>CreateFile関数　dwCreationDisposition引数。ファイルまたはデバイスの動作登録</summary>
    private enum CreationDisposition : uint
    {
      CREATE_NEW = 1,           // デバイスを作成、初期化し引数 hTemplateFileからデバイス属性およびレベルの拡張属性を継承
      CREATE_ALWAYS = 2,        // デバイスを作成、初期化し引数 hTemplateFileからデバイス属性およびレベルの拡張属性を継承、あるいは、すでにデバイスが存在して
      OPEN_EXISTING = 3,        // デバイスが存在した場合、デバイスを開いて引数hTemplateFileを無視する
      OPEN_ALWAYS = 4,          // デバイスが存在した場合、デバイスを開いて引数hTemplateFileを無視する、存在した場合は新規に作成
      TRUNCATE_EXISTING = 5,    // デバイスが存在した場合、デバイスを開き大きさを0にして引数hTemplateFileを無視する
    }

    /// <summary>CreateFile関数　dwFlagsAndAttributes引数。ファイルまたはデバイスの属性・目的指定</summary>
    [Flags]
    private enum FlagsAndAttributes : uint
    {
      FILE_ATTRIBUTE_READONLY = 0x00000001,    /// 読み込み専用ファイルを作成・開く
      FILE_ATTRIBUTE_HIDDEN = 0x00000002,  /// 隠しファイルを作成・開く
      FILE_ATTRIBUTE_SYSTEM = 0x00000004,  /// オペレーティングシステムが使用するファイルを作成・開く
      FILE_ATTRIBUTE_DIRECTORY = 0x00000010,   /// ファイルにディレクトリが格納されていることを示す
      FILE_ATTRIBUTE_ARCHIVE = 0x00000020,  /// アプリケーションの使用用にファイルをマークする
      FILE_ATTRIBUTE_NORMAL = 0x00000080,  /// その他の属性がないことを示す
      FILE_ATTRIBUTE_TEMPORARY = 0x00000100,  /// 一時ストレージに使用されるファイルを作成・開く
      FILE_ATTRIBUTE_ATOMIC_WRITE = 0x00000200,  /// TxFに関する書き込み操作で使用される可能性があるファイルを作成・開く
      FILE_ATTRIBUTE_XACTION_WRITE = 0x00000400,  /// TxFに関する書き込み操作で使用されるファイルを作成・開く
      FILE_FLAG_WRITE_THROUGH = 0x80000000,  /// システムに対し、ファイルへの書き込み操作を直接、ディスクに転送するよう指示
      FILE_FLAG_OVERLAPPED = 0x40000000, /// 非同期読み取りまたは書き込み操作で使用するためにファイルを開く
      // ファイルのシステムキャッシュを経由しない直接の読み込み・書き込みができるようにする
      FILE_FLAG_NO_BUFFERING = 0x20000000,
      FILE_FLAG_RANDOM_ACCESS = 0x10000000,  /// ファイルにランダムにアクセスすることを示す
      FILE_FLAG_SEQUENTIAL_SCAN = 0x08000000,  /// ファイルを先頭から末尾へ順番にスキャンするアプリケーションが実行されている
      FILE_FLAG_DELETE_ON_CLOSE = 0x04000000,  /// ファイル ハンドルがすべて閉じられてからファイルを削除する
      FILE_FLAG_BACKUP_SEMANTICS = 0x02000000,  /// より高度なセキュリティを確保するためにバックアップおよびリストア操作のファイルを開くか作成
      FILE_FLAG_POSIX_SEMANTICS = 0x01000000,  /// UNIXのファイルビヘイビアを使ってファイルにアクセスできます
    }

    /// <summary> SPTI用のバッファ。再割り当てはしない</summary>
    private class SPTI_BUFFERS
    {
      public int DriveLetter;   /// 対象とするドライブ・レター（文字列は不可、と言うよりも文字列にするとエラー）
      public int Status;      /// ステータス
      public int TransByte;   /// ドライブから実際に転送したバイト数
      public int ErrorCode;   /// ドライブから返されたエラーコード
      public string ErrorName;    /// エラーの名称
      public Byte SenseKey;   /// 例外の原因を表すキー（数値で識別できるようしたもの）
      public Byte SenseASC; /// 添付コード
      public Byte SenseASCQ;  /// 追加された添付コード（より詳しくエラーの特定が可能になる）
      public UInt32 SenseSKSV; /// コマンド・ブロック・バッファにあるドライブ固有のエラーコード
      public Byte[] SenseBuf;       /// センス・キー用バッファ
      public Byte[] DataBuf;      /// データ転送用バッファ
      public Byte[] Cdb;        /// コマンド・デスクリプタ・ブロック
            
      /// <summary>
      /// Buffers are sized once: sense 32 bytes, data 65536 bytes and CDB 16 bytes. The CDB has
      /// room for 16 bytes even though CDB12GENERIC_LEN is 12.
      /// </summary>
      public SPTI_BUFFERS()
      {                
        this.SenseBuf = new Byte[SENSE_BUF_LEN];     // Sense Key buffer
        this.DataBuf = new Byte[SECTOR_DEFAULT];        // Data transfer buffer
        this.Cdb = new Byte[CDB_APL_LEN];         // CDB
      }

      /// <summary>
      /// Resets only the result fields. The CDB, data and sense arrays keep their contents.
      /// </summary>
      public void Zero()
      {
        // UNKNOWN_CONDITION marks that no command result has been recorded yet.
        this.Status = UNKNOWN_CONDITION;            //Sense Code
        this.TransByte = 0;                         //Data size of Transfer
        this.ErrorCode = GOOD_CONDITION;
        this.ErrorName = String.Empty;
        this.SenseKey = 0x00;
        this.SenseASC = 0x00;
        this.SenseASCQ = 0x00;
        this.SenseSKSV = 0x00;
      }


    }; /// class SPTI_BUFFERS

    /// <summary>
    /// Pack 4 caps field alignment at 4 bytes, so the managed layout follows the native
    /// pass-through structure field by field.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = sizeof(UInt32))]
    private unsafe struct SCSI_PASS_THROUGH
    {
      public UInt16 Length;                    /// 構造体のサイズ
      public Byte ScsiStatus;         /// ホストバッファアダプタ（HBA）が割り当てたステータスコード
      public Byte PathId;             /// HBAが割り当てたバスID
      public Byte TargetId;           /// HBAが割り当てたターゲットID
      public Byte Lun;                /// HBAが割り当てたこの論理デバイスのID
      public Byte CdbLength;          /// コマンドデスクリプタブロックの大きさ（バイト）
      public Byte SenseInfoLength;    /// センスバッファの大きさ（バイト）
      public Byte DataIn;             /// ビット0はデータ転送
      public Int32 DataTransferLength;               /// データ転送バッファの大きさ（バイト）
      public Int32 TimeOutValue;   /// タイムアウト値
      /// <summary>
      /// This is a byte offset from the start of the structure, not a pointer, but pointer-sized
      /// like the native field. The DIRECT variant holds a real address instead.
      /// </summary>
      public nuint DataBufferOffset; /// データ転送バッファへの参照
      public UInt32 SenseInfoOffset;          /// センスデータバッファへの参照
      public fixed Byte Cdb[CDB_APL_LEN];              /// コマンドデスクリプタブロック

      /// <summary>
      /// Clears only Length, ScsiStatus and CdbLength. Every other field keeps whatever it held
      /// before.
      /// </summary>
      public void Init()
      {
        this.Length = 0;
        this.ScsiStatus = 0;
        this.CdbLength = 0;
      }

    }; /// struct SCSI_PASS_THROUGH 
    
    [StructLayout(LayoutKind.Sequential, Pack = sizeof(UInt32))]
    private unsafe struct SCSI_PASS_THROUGH_DIRECT
    {      
      public UInt16 Length;                    /// 構造体のサイズ
      public Byte ScsiStatus;                 /// ホストバッファアダプタ（HBA）が割り当てたステータスコード
      public Byte PathId;                     /// HBAが割り当てたバスID
      public Byte TargetId;                   /// HBAが割り当てたターゲットID
      public Byte Lun;                        /// HBAが割り当てたこの論理デバイスのID
      public Byte CdbLength;                  /// コマンドデスクリプタブロックの大きさ（バイト）
      public Byte SenseInfoLength;            /// センスバッファの大きさ（バイト）
      public Byte DataIn;                     /// ビット0はデータ転送
      public Int32 DataTransferLength;        /// データ転送バッファの大きさ（バイト）
      public Int32 TimeOutValue;              /// タイムアウト値
      /// <summary>
      /// nint makes the structure size differ between 32-bit and 64-bit processes, so Length has to
      /// be taken from the running process.
      /// </summary>
      public nint DataBuffer;                 /// データ転送バッファへの参照
      public UInt32 SenseInfoOffset;          /// センスデータバッファへの参照
      public fixed Byte Cdb[CDB_APL_LEN];     /// コマンドデスクリプタブロック

      public void Init()
      {
        this.Length = 0;
        this.ScsiStatus = 0;
        this.CdbLength = 0;
      }

    }; /// struct SCSI_PASS_THROUGH_DIRECT

    /// <summary>
    /// A value of this type is over 64 KB, because the sense and data buffers are fixed arrays
    /// inside the struct: 32 + 65536 bytes plus the header and Filter.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = sizeof(UInt32))]
    private unsafe struct SCSI_PASS_THROUGH_WITH_BUFFERS
    {
      public SCSI_PASS_THROUGH_DIRECT spt;
      public ulong Filter; /// 使われないらしい
      public fixed Byte ucSenseBuf[SENSE_BUF_LEN];
      public fixed Byte ucDataBuf[SECTOR_DEFAULT];

      public void Init()
      {      
        this.spt.Init();
      }

    }; /// struct SCSI_PASS_THROUGH_WITH_BUFFERS

    /// <summary>相対的に参照するデバイス定義 (ms_ddk_smart_sample)</summary>
    private class FSConstants
    {
      private const UInt32 FILE_DEVICE_CONTROLLER = 0x00000004;
      private const UInt32 IOCTL_SCSI_BASE = 0x00000004; /// ドライバを識別するコードらしい
      private const UInt32 METHOD_BUFFERED = 0;
      static private UInt32 CTL_CODE(UInt32 DeviceType, UInt32 Function, UInt32 Method, UInt32 Access)/// confirmed 2010.09.03
      {
        // Plain addition works here because the fields do not overlap: Method uses 2 bits,
        // Function sits at bit 2, Access at bit 14 and DeviceType at bit 16. For example, 4<<16 +
        // 3<<14 + 0x405<<2 + 0 = 0x40000 + 0xC000 + 0x1014 = 0x4D014.
        return ((DeviceType) << 16 ) + ((Access) << 14) + ((Function) << 2) + (Method);
      }      

      private const UInt32 FILE_ANY_ACCESS = 0;
      private const UInt32 FILE_READ_ACCESS = 1;    // file & pipe
      private const UInt32 FILE_WRITE_ACCESS = 2;    // file & pipe
      public static UInt32 IOCTL_SCSI_PASS_THROUGH = CTL_CODE(
      					FILE_DEVICE_CONTROLLER,
      					0x0401,
      					METHOD_BUFFERED,
      					FILE_READ_ACCESS | FILE_WRITE_ACCESS);
      /// <summary>
      /// The function code is 0x405, which gives 0x4D014.
      /// </summary>
      public static UInt32 IOCTL_SCSI_PASS_THROUGH_DIRECT = CTL_CODE(
            				FILE_DEVICE_CONTROLLER,
            				0x0405,
            				METHOD_BUFFERED,
            				FILE_READ_ACCESS | FILE_WRITE_ACCESS);
    }

    /// <summary>Creates an atapiControl Control class.</summary>
    /// <param name="mode">True=ドライブ・レターで開く, False=物理ドライブ番号で開く</param>
    public atapiControl(bool mode)
    {
      // Get a handle to the device
      this.spti = new SPTI_BUFFERS();

      char driveChar; ///Test for mounted Drive
      Byte i = 0;
      if (mode == true) {
        //Win9X
        for (driveChar = 'c'; driveChar <= 'z'; driveChar++) {
          //Get Cdrom's Driveletter
          fileHandle[i] = CreateFile(@"\\.\" + driveChar + @":", (DesiredAccess)3222274048,
          (ShareMode)3, 0, CreationDisposition.OPEN_EXISTING, (FlagsAndAttributes)1073741952, IntPtr.Zero);

          // A failed open leaves -1 in the slot, and GetHandle and CloseHandle(int) use that value
          // to report the slot as not open.
          if (fileHandle[i] == INVALID_HANDLE_VALUE)
          {
            CloseHandle(fileHandle[i]);
          }
          i++;
        }
      }
      else if (mode == false) {
        //WinNT/XP/Vista/7
        for (i = 0; i <= 22; i++) {
          //Get CD-ROM Handle
          fileHandle[i] = CreateFile("\\\\.\\PhysicalDrive" + i, (DesiredAccess)3222274048,
          (ShareMode)3, 0, CreationDisposition.OPEN_EXISTING, (FlagsAndAttributes)1073741952, IntPtr.Zero);

          //Failed to get Handle
          if (fileHandle[i] == INVALID_HANDLE_VALUE) {
            CloseHandle(fileHandle[i]);
          }
        }
      }
    }

    private SPTI_BUFFERS spti;
    /// <summary>
    /// Each instance keeps its own handle table, and Dispose closes only the handles it opened.
    /// </summary>
    private nint[] fileHandle = new nint[SEARCH_DRIVE];

    /// <summary>Disposes an atapiControlContolの各リソースを開放する</summary>
    public void Dispose()
    {
      for (int i = 0; i < SEARCH_DRIVE; i++) {
        try {
          CloseHandle(fileHandle[i]);//CDドライブのHandleを閉じる
        } catch {
        }//エラー
      }
    }

    /// <summary>
    /// This overload takes a slot index. A call with an int goes here, while a call with an nint
    /// goes to the kernel32 import. k must be 0 to 29, or the array access throws
    /// IndexOutOfRangeException.
    /// </summary>
    public bool CloseHandle(int k)
    {
      if (fileHandle[k] == INVALID_HANDLE_VALUE)
        return false;

      // The slot is marked as not open, so GetHandle returns false for it and Dispose doesn't
      // close it again.
      CloseHandle(fileHandle[k]);//CDドライブのHandleを閉じる
      fileHandle[k] = INVALID_HANDLE_VALUE;
      return true;
    }

    /// <summary>
    /// Only checks for the -1 failure marker. A slot that was never written holds 0 and also
    /// returns true.
    /// </summary>
    public bool GetHandle(int k)
    {
      if (fileHandle[k] == INVALID_HANDLE_VALUE)
        return false;

      return true;
    }


    /// <summary> Sets the Drive Letter.</summary>
    public int DriveLetter
    {
      set { spti.DriveLetter = value; }
    }

    /// <summary> Sets/Gets the CDB.</summary>
    public Byte[] Cdb
    {
      get { return this.spti.Cdb; }
      // Replaces the array with the caller's array as is. Its length is not checked here.
      set { this.spti.Cdb = value; }
    }

    /// <summary>get ステータス</summary>
    public int Status
    {
      get { return this.spti.Status; }
    }

    /// <summary>get ドライブから返されたバイト数</summary>
    public int TransByte
    {
      get { return this.spti.TransByte; }
    }

    /// <summary>get ドライブから返されたエラーコード</summary>
    public int ErrorCode
    {
      get { return this.spti.ErrorCode; }
    }

    /// <summary>get エラーの名称</summary>
    public string ErrorName
    {
      get { return this.spti.ErrorName; }
    }

    /// <summary>get センス・キー</summary>
    public Byte SenseKey
    {
      get { return this.spti.SenseKey; }
    }

    /// <summary>get 添付コード</summary>
    public Byte SenseASC
    {
      get { return this.spti.SenseASC; }
    }

    /// <summary>get 追加された添付コード</summary>
    public Byte SenseASCQ
    {
      get { return this.spti.SenseASCQ; }
    }

    /// <summary>get ドライブ固有のエラーコード</summary>
    public UInt32 SenseSKSV
    {
      get { return this.spti.SenseSKSV; }
    }

    /// <summary>get センス・キー用バッファ</summary>
    public Byte[] SenseBuf
    {
      get { return this.spti.SenseBuf; }
    }

    /// <summary>get データ転送用バッファ　set データ転送用バッファ</summary>
    public Byte[] DataBuf
    {
      get { return this.spti.DataBuf; }
      // Replaces the array with the caller's array as is. Its length is not checked here, and
      // later users may expect 65536 bytes.
      set { this.spti.DataBuf = value; }
    }

    /// <summary>
    /// Sends Cdb (CDB12GENERIC_LEN bytes) to the drive in the slot set by DriveLetter with
    /// IOCTL_SCSI_PASS_THROUGH_DIRECT, and fills Status and the result properties.
    /// </summary>
    /// <param name="dataIn">SCSI_IOCTL_DATA_OUT, SCSI_IOCTL_DATA_IN or SCSI_IOCTL_DATA_UNSPECIFIED</param>
    /// <param name="transferLength">転送するバイト数（SECTOR_DEFAULT以下）。DATA_OUTではDataBufの先頭から送る</param>
    /// <returns>Status is GOOD_CONDITION</returns>
    public unsafe bool SendCommand(Byte dataIn, int transferLength)
    {
      lock (syncObject) {
        this.spti.Zero();

        SCSI_PASS_THROUGH_WITH_BUFFERS sptwb = new SCSI_PASS_THROUGH_WITH_BUFFERS();
        sptwb.Init();
        sptwb.spt.Length = (UInt16)sizeof(SCSI_PASS_THROUGH_DIRECT);
        sptwb.spt.CdbLength = CDB12GENERIC_LEN;
        sptwb.spt.SenseInfoLength = SENSE_BUF_LEN;
        sptwb.spt.DataIn = dataIn;
        sptwb.spt.DataTransferLength = transferLength;
        sptwb.spt.TimeOutValue = CMD_TIMEOUT;
        sptwb.spt.DataBuffer = (nint)sptwb.ucDataBuf;
        sptwb.spt.SenseInfoOffset = (UInt32)((Byte*)sptwb.ucSenseBuf - (Byte*)&sptwb);
        for (int i = 0; i < CDB12GENERIC_LEN; i++) {
          sptwb.spt.Cdb[i] = this.spti.Cdb[i];
        }
        if (dataIn == SCSI_IOCTL_DATA_OUT) {
          Marshal.Copy(this.spti.DataBuf, 0, sptwb.spt.DataBuffer, transferLength);
        }

        uint length = (uint)sizeof(SCSI_PASS_THROUGH_WITH_BUFFERS);
        uint returned = 0;
        if (DeviceIoControl(fileHandle[this.spti.DriveLetter], FSConstants.IOCTL_SCSI_PASS_THROUGH_DIRECT,
          (nint)(&sptwb), length, (nint)(&sptwb), length, ref returned, IntPtr.Zero) == false) {
          // The error is taken before any other call can overwrite it.
          this.spti.ErrorCode = Marshal.GetLastWin32Error();
          this.spti.Status = ERROR_CONDITION;
          System.Text.StringBuilder message = new System.Text.StringBuilder(STRING_BUF_LEN);
          FormatMessage(FORMAT_MESSAGE_FROM_SYSTEM, IntPtr.Zero, (UInt32)this.spti.ErrorCode, 0, message, STRING_BUF_LEN, IntPtr.Zero);
          this.spti.ErrorName = message.ToString();
        }
        else if (sptwb.spt.ScsiStatus == CHECK_CONDITION) {
          this.spti.Status = CHECK_CONDITION;
          Marshal.Copy((nint)sptwb.ucSenseBuf, this.spti.SenseBuf, 0, SENSE_BUF_LEN);
          this.spti.SenseKey = (Byte)(this.spti.SenseBuf[2] & 0x0F);
          this.spti.SenseASC = this.spti.SenseBuf[12];
          this.spti.SenseASCQ = this.spti.SenseBuf[13];
        }
        else if (sptwb.spt.ScsiStatus == GOOD_CONDITION) {
          this.spti.Status = GOOD_CONDITION;
          this.spti.TransByte = sptwb.spt.DataTransferLength;
          if (dataIn == SCSI_IOCTL_DATA_IN) {
            Marshal.Copy(sptwb.spt.DataBuffer, this.spti.DataBuf, 0, this.spti.TransByte);
          }
        }
        // Any other SCSI status leaves UNKNOWN_CONDITION from Zero().

        return this.spti.Status == GOOD_CONDITION;
      }
    }

    /// <summary>syncObject</summary>
    private static readonly Object syncObject = new Object();

  }; /// class atapiControl

}
