using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

// The stand-in reads WOV_DRIVE_DIR, which each test sets: one test at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace priderio.Tests
{
  /// <summary>
  /// Drive files for stubs/kernel32 in a fresh WOV_DRIVE_DIR: 36 bytes of INQUIRY data, then the
  /// 256-byte record block of 16 fields of 16 bytes.
  /// </summary>
  public sealed class StandInDrives : IDisposable
  {
    public const string OUR_PRODUCT = "WOV SSD 256G";

    // The stand-in reads the native environment, which Environment.SetEnvironmentVariable doesn't change here.
    [DllImport("libc")]
    private static extern int setenv(string name, string value, int overwrite);

    private readonly string dir = Path.Combine(Path.GetTempPath(), "wov-" + Guid.NewGuid().ToString("N"));

    public StandInDrives()
    {
      Directory.CreateDirectory(this.dir);
      setenv("WOV_DRIVE_DIR", this.dir, 1);
    }

    /// <summary>atapiControl(true) opens drive letter 'c' + slot.</summary>
    public static int Slot(char letter)
    {
      return letter - 'c';
    }

    /// <summary>Attaches a drive; fields are (field number, value) pairs of its record block.</summary>
    public void Attach(char letter, string product = OUR_PRODUCT, params (int no, string value)[] fields)
    {
      Byte[] drive = new Byte[36 + 256];
      Encoding.ASCII.GetBytes("WOV     ").CopyTo(drive, 8);
      Encoding.ASCII.GetBytes(product.PadRight(16)).CopyTo(drive, 16);
      for (int i = 0; i < 256; i++) {
        drive[36 + i] = (Byte)' ';
      }
      foreach ((int no, string value) in fields) {
        Encoding.ASCII.GetBytes(value).CopyTo(drive, 36 + no * 16);
      }
      File.WriteAllBytes(this.PathOf(letter), drive);
    }

    public void Detach(char letter)
    {
      File.Delete(this.PathOf(letter));
    }

    /// <summary>Field no of the drive's record block as it stands in the file, untrimmed.</summary>
    public string Field(char letter, int no)
    {
      return Encoding.ASCII.GetString(File.ReadAllBytes(this.PathOf(letter)), 36 + no * 16, 16);
    }

    private string PathOf(char letter)
    {
      return Path.Combine(this.dir, letter.ToString());
    }

    public void Dispose()
    {
      Directory.Delete(this.dir, true);
    }
  }
}
