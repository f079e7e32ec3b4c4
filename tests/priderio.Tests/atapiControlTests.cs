using System;
using System.Text;
using Xunit;

namespace priderio.Tests
{
  public class atapiControlTests
  {
    /// <summary>Opens the drives as priderio does and sets a CDB with opcode for the drive letter.</summary>
    private static atapiControl Open(char letter, Byte opcode)
    {
      atapiControl atapi = new atapiControl(true);
      atapi.DriveLetter = StandInDrives.Slot(letter);
      atapi.Cdb = new Byte[16];
      atapi.Cdb[0] = opcode;
      return atapi;
    }

    [Fact]
    public void GetHandle_IsTrueOnlyForAttachedDrives()
    {
      using StandInDrives drives = new StandInDrives();
      drives.Attach('e');
      using atapiControl atapi = new atapiControl(true);

      Assert.True(atapi.GetHandle(StandInDrives.Slot('e')));
      Assert.False(atapi.GetHandle(StandInDrives.Slot('d')));
      Assert.False(atapi.GetHandle(StandInDrives.Slot('z')));
    }

    [Fact]
    public void CloseHandle_LeavesTheSlotClosed()
    {
      using StandInDrives drives = new StandInDrives();
      drives.Attach('e');
      using atapiControl atapi = new atapiControl(true);
      int e = StandInDrives.Slot('e');

      Assert.True(atapi.CloseHandle(e));
      Assert.False(atapi.GetHandle(e));
      Assert.False(atapi.CloseHandle(e));
    }

    [Fact]
    public void SecondInstance_LeavesTheFirstInstancesHandles()
    {
      using StandInDrives drives = new StandInDrives();
      drives.Attach('e');
      using atapiControl first = Open('e', 0x00);
      drives.Detach('e');
      using (atapiControl second = new atapiControl(true)) {
        Assert.False(second.GetHandle(StandInDrives.Slot('e')));
      }
      drives.Attach('e');

      Assert.True(first.GetHandle(StandInDrives.Slot('e')));
      Assert.True(first.SendCommand(atapiControl.SCSI_IOCTL_DATA_UNSPECIFIED, 0));
    }

    [Fact]
    public void Inquiry_LandsTheProductIdentificationInDataBuf()
    {
      using StandInDrives drives = new StandInDrives();
      drives.Attach('e');
      using atapiControl atapi = Open('e', 0x12);
      atapi.Cdb[4] = 36;

      Assert.True(atapi.SendCommand(atapiControl.SCSI_IOCTL_DATA_IN, 36));
      Assert.Equal(0, atapi.Status);
      Assert.Equal(36, atapi.TransByte);
      Assert.Equal(StandInDrives.OUR_PRODUCT.PadRight(16), Encoding.ASCII.GetString(atapi.DataBuf, 16, 16));
    }

    [Fact]
    public void UnknownOpcode_GivesCheckConditionWithIllegalRequest()
    {
      using StandInDrives drives = new StandInDrives();
      drives.Attach('e');
      using atapiControl atapi = Open('e', 0x28);

      Assert.False(atapi.SendCommand(atapiControl.SCSI_IOCTL_DATA_IN, 512));
      Assert.Equal(2, atapi.Status);
      Assert.Equal(0x05, atapi.SenseKey);
      Assert.Equal(0x20, atapi.SenseASC);
      Assert.Equal(0x00, atapi.SenseASCQ);
      Assert.Equal(0x70, atapi.SenseBuf[0]);
    }

    [Fact]
    public void DriveGoneAfterOpening_GivesErrorConditionWithTheSystemError()
    {
      using StandInDrives drives = new StandInDrives();
      drives.Attach('e');
      using atapiControl atapi = Open('e', 0x00);
      drives.Detach('e');

      Assert.False(atapi.SendCommand(atapiControl.SCSI_IOCTL_DATA_UNSPECIFIED, 0));
      Assert.Equal(1, atapi.Status);
      Assert.Equal(2, atapi.ErrorCode); // ENOENT
      Assert.False(String.IsNullOrEmpty(atapi.ErrorName));
    }
  }
}
