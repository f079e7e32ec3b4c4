using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace priderio
{
  /// <summary>
  /// ssdControlクラス。WOV SSDを探し、ドライブのレコード・ブロックを読み書きする
  /// </summary>
  /// <remarks>
  /// The record block is 256 bytes, read with READ BUFFER and written with WRITE BUFFER (data
  /// mode 02h, buffer ID 0): 16 fields of 16 ASCII bytes, padded with spaces or NULs.
  /// [08] last check date, yyyy/MM/dd HH:mm (refreshUpdate)
  /// [09] last check result, OK or NG (refreshUpdate)
  /// [10] record start date, yyyy/MM/dd (RecStartDate)
  /// [11] write protection, 1 on, 0 released (afterWrite / beforeWrite)
  /// [12] the drive's own error codes, decimal, comma-separated; empty when none (the drive)
  /// The other fields are reserved and written back as they were read.
  /// </remarks>
  public class ssdControl :
    IDisposable
  {
    private const int MAX_DRIVE = 24;         /// atapiControl(true)のスロット数（C:～Z:）
    private const int NO_DRIVE = 99;          /// WhatIsDriveNoでドライブが無い時の値
    private const int RECORD_LEN = 256;       /// レコード・ブロックの長さ
    private const int FIELD_LEN = 16;         /// 1フィールドの長さ
    private const int FIELD_COUNT = RECORD_LEN / FIELD_LEN;
    private const int INQUIRY_LEN = 36;
    private const string PRODUCT_ID = "WOV SSD";

    private const int FIELD_CHECK_DATE = 8;
    private const int FIELD_CHECK_RESULT = 9;
    private const int FIELD_REC_START_DATE = 10;
    private const int FIELD_WRITE_PROTECT = 11;
    private const int FIELD_ERROR = 12;

    private const int ERR_LAST_CHECK_NG = 1;  /// 前回の検査で異常

    /// <summary>エラーの名称とレベル（0 正常, 1 注意, 2 警告）</summary>
    public struct ErrorData
    {
      public string name;
      public int lv;

      public ErrorData(string name, int lv)
      {
        this.name = name;
        this.lv = lv;
      }
    }

    /// <summary>エラーコードで引くエラー情報</summary>
    public readonly ErrorData[] errData = {
      new ErrorData("正常です。", 0),
      new ErrorData("前回の検査で異常が検出されました。", 1),
      new ErrorData("SSDの寿命が近づいています。", 1),
      new ErrorData("SSDの寿命に達したため記録できません。", 2),
    };

    public bool[] driveExist = new bool[MAX_DRIVE];      /// スロットごとのWOV SSDの有無
    public string[] driveName = new string[MAX_DRIVE];   /// スロットごとのドライブ名 "X:\"
    public int SELECTED_DRIVE;                           /// 選択中のスロット
    public string[] identifyData = new string[FIELD_COUNT]; /// 最後に読んだレコード・ブロック
    public int[] ERR_CODE = { 0 };                       /// 該当するエラーコード。0で終わる

    private atapiControl atapi;

    /// <summary>ドライブ・レターでドライブを開く。スロットiはドライブ 'C' + i</summary>
    public ssdControl()
    {
      this.atapi = new atapiControl(true);
      for (int i = 0; i < MAX_DRIVE; i++) {
        this.driveName[i] = "";
      }
      for (int i = 0; i < FIELD_COUNT; i++) {
        this.identifyData[i] = "";
      }
    }

    /// <summary>atapiControlを開放する</summary>
    public void Dispose()
    {
      this.atapi.Dispose();
    }

    /// <summary>開いている全スロットにINQUIRYを送り、WOV SSDを探す</summary>
    /// <returns>WOV SSDが見つかった</returns>
    public bool driveSearch()
    {
      bool found = false;
      for (int i = 0; i < MAX_DRIVE; i++) {
        this.driveExist[i] = false;
        this.driveName[i] = "";
        if (this.atapi.GetHandle(i) == false) {
          continue;
        }
        this.setCdb(0x12);
        this.atapi.Cdb[4] = INQUIRY_LEN;
        if (this.command(i, atapiControl.SCSI_IOCTL_DATA_IN, INQUIRY_LEN)
          && Encoding.ASCII.GetString(this.atapi.DataBuf, 16, 16).StartsWith(PRODUCT_ID, StringComparison.Ordinal)) {
          this.driveExist[i] = true;
          this.driveName[i] = this.WhatIsDriveLetter(i);
          found = true;
        }
      }
      return found;
    }

    /// <summary>スロットnoのドライブ名 "X:\"</summary>
    public string WhatIsDriveLetter(int no)
    {
      return (char)('C' + no) + @":\";
    }

    /// <summary>pathの先頭の文字をドライブ・レターとするWOV SSDのスロット。無ければ99</summary>
    public int WhatIsDriveNo(string path)
    {
      if (String.IsNullOrEmpty(path)) {
        return NO_DRIVE;
      }
      char letter = Char.ToUpperInvariant(path[0]);
      for (int i = 0; i < MAX_DRIVE; i++) {
        if (this.driveExist[i] && this.driveName[i][0] == letter) {
          return i;
        }
      }
      return NO_DRIVE;
    }

    /// <summary>最初に見つかったWOV SSDのパス "X:\"。無ければString.Empty</summary>
    public string firstDrivePath()
    {
      for (int i = 0; i < MAX_DRIVE; i++) {
        if (this.driveExist[i]) {
          return this.driveName[i];
        }
      }
      return String.Empty;
    }

    /// <summary>pathがWOV SSD上にある</summary>
    public bool IsThisWOV(string path)
    {
      return this.WhatIsDriveNo(path) != NO_DRIVE;
    }

    /// <summary>ドライブがTEST UNIT READYにGOODで応える</summary>
    public bool USBcheck(int no)
    {
      this.setCdb(0x00);
      return this.command(no, atapiControl.SCSI_IOCTL_DATA_UNSPECIFIED, 0);
    }

    /// <summary>レコード・ブロックを読み、identifyDataにフィールドごとに入れる</summary>
    /// <returns>読めた。読めない時は全フィールドが空</returns>
    public bool getIdentifyData(int no)
    {
      bool result = this.readRecord(no);
      for (int i = 0; i < FIELD_COUNT; i++) {
        this.identifyData[i] = result
          ? Encoding.ASCII.GetString(this.atapi.DataBuf, i * FIELD_LEN, FIELD_LEN).Trim(' ', '\0')
          : "";
      }
      return result;
    }

    /// <summary>
    /// 最後に読んだidentifyDataから、該当するエラーコードをERR_CODEに0で終えて入れる
    /// </summary>
    /// <returns>最も高いレベル：0 正常, 1 注意, 2 警告</returns>
    public int IsThereError()
    {
      List<int> codes = new List<int>();
      if (this.identifyData[FIELD_CHECK_RESULT] == "NG") {
        codes.Add(ERR_LAST_CHECK_NG);
      }
      foreach (string item in this.identifyData[FIELD_ERROR].Split(',')) {
        int code;
        // 0 ends the list, and a code that errData doesn't hold is left out.
        if (Int32.TryParse(item.Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out code)
          && code > 0 && code < this.errData.Length) {
          codes.Add(code);
        }
      }

      int level = 0;
      foreach (int code in codes) {
        level = Math.Max(level, this.errData[code].lv);
      }
      codes.Add(0);
      this.ERR_CODE = codes.ToArray();
      return level;
    }

    /// <summary>pathのドライブの書き込み保護を解除する</summary>
    public bool beforeWrite(string path)
    {
      return this.writeFields(this.WhatIsDriveNo(path), new[] { FIELD_WRITE_PROTECT }, new[] { "0" });
    }

    /// <summary>pathのドライブの書き込み保護を戻す</summary>
    public bool afterWrite(string path)
    {
      return this.writeFields(this.WhatIsDriveNo(path), new[] { FIELD_WRITE_PROTECT }, new[] { "1" });
    }

    /// <summary>pathのドライブに今日の日付を記録開始日として書く</summary>
    public bool RecStartDate(string path)
    {
      return this.writeFields(this.WhatIsDriveNo(path), new[] { FIELD_REC_START_DATE },
        new[] { DateTime.Today.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture) });
    }

    /// <summary>SELECTED_DRIVEに検査日時と検査結果を書く</summary>
    public bool refreshUpdate(bool result, DateTime time)
    {
      return this.writeFields(this.SELECTED_DRIVE, new[] { FIELD_CHECK_DATE, FIELD_CHECK_RESULT },
        new[] { time.ToString("yyyy/MM/dd HH:mm", CultureInfo.InvariantCulture), result ? "OK" : "NG" });
    }

    /// <summary>レコード・ブロックを読み、指定のフィールドだけを変えて書き戻す</summary>
    private bool writeFields(int no, int[] fields, string[] values)
    {
      if (this.readRecord(no) == false) {
        return false;
      }
      for (int i = 0; i < fields.Length; i++) {
        Encoding.ASCII.GetBytes(values[i].PadRight(FIELD_LEN)).CopyTo(this.atapi.DataBuf, fields[i] * FIELD_LEN);
      }
      this.setCdb(0x3B);
      this.setBufferCdb();
      return this.command(no, atapiControl.SCSI_IOCTL_DATA_OUT, RECORD_LEN);
    }

    /// <summary>READ BUFFERでレコード・ブロックをDataBufに読む</summary>
    private bool readRecord(int no)
    {
      this.setCdb(0x3C);
      this.setBufferCdb();
      return this.command(no, atapiControl.SCSI_IOCTL_DATA_IN, RECORD_LEN);
    }

    /// <summary>CDBを消して、オペレーション・コードを入れる</summary>
    private void setCdb(Byte opcode)
    {
      Array.Clear(this.atapi.Cdb, 0, this.atapi.Cdb.Length);
      this.atapi.Cdb[0] = opcode;
    }

    /// <summary>READ/WRITE BUFFER：データ・モード、バッファID 0、256バイト</summary>
    private void setBufferCdb()
    {
      this.atapi.Cdb[1] = 0x02;
      this.atapi.Cdb[2] = 0x00;
      this.atapi.Cdb[6] = (RECORD_LEN >> 16) & 0xFF;
      this.atapi.Cdb[7] = (RECORD_LEN >> 8) & 0xFF;
      this.atapi.Cdb[8] = RECORD_LEN & 0xFF;
    }

    /// <summary>スロットnoのドライブにCDBを送る。開いていないスロットはfalse</summary>
    private bool command(int no, Byte dataIn, int length)
    {
      if (no < 0 || no >= MAX_DRIVE || this.atapi.GetHandle(no) == false) {
        return false;
      }
      this.atapi.DriveLetter = no;
      return this.atapi.SendCommand(dataIn, length);
    }

  }; /// class ssdControl

}
