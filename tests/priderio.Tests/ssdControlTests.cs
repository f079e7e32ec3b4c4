using System;
using Xunit;

namespace priderio.Tests
{
  public class ssdControlTests
  {
    [Fact]
    public void DriveSearch_FindsOnlyOurDrives()
    {
      using StandInDrives drives = new StandInDrives();
      drives.Attach('e', "OTHER SSD");
      drives.Attach('g');
      using ssdControl ssd = new ssdControl();

      Assert.True(ssd.driveSearch());
      int g = StandInDrives.Slot('g');
      for (int i = 0; i < 24; i++) {
        Assert.Equal(i == g, ssd.driveExist[i]);
        Assert.Equal(i == g ? @"G:\" : "", ssd.driveName[i]);
      }
      Assert.Equal(@"G:\", ssd.firstDrivePath());
      Assert.Equal(g, ssd.WhatIsDriveNo(@"g:\data\a.txt"));
      Assert.Equal(99, ssd.WhatIsDriveNo(@"E:\"));
      Assert.Equal(99, ssd.WhatIsDriveNo(@"H:\"));
      Assert.True(ssd.IsThisWOV(@"G:\data"));
      Assert.False(ssd.IsThisWOV(@"E:\data"));
    }

    [Fact]
    public void DriveSearch_WithNoDriveOfOurs_FindsNone()
    {
      using StandInDrives drives = new StandInDrives();
      drives.Attach('e', "OTHER SSD");
      using ssdControl ssd = new ssdControl();

      Assert.False(ssd.driveSearch());
      Assert.Equal(String.Empty, ssd.firstDrivePath());
    }

    [Theory]
    [InlineData("OK", "", 0, new[] { 0 })]
    [InlineData("NG", "2", 1, new[] { 1, 2, 0 })]
    [InlineData("OK", "3,9", 2, new[] { 3, 0 })]
    public void IsThereError_GivesTheHighestLevelAndTheCodesEndedByZero(string result, string codes, int level, int[] errCode)
    {
      using StandInDrives drives = new StandInDrives();
      drives.Attach('e', StandInDrives.OUR_PRODUCT, (9, result), (12, codes), (10, "2026/01/02"));
      using ssdControl ssd = new ssdControl();
      ssd.driveSearch();

      Assert.True(ssd.getIdentifyData(StandInDrives.Slot('e')));
      Assert.Equal("2026/01/02", ssd.identifyData[10]);
      Assert.Equal(level, ssd.IsThereError());
      Assert.Equal(errCode, ssd.ERR_CODE);
    }

    [Fact]
    public void RefreshUpdate_RecordsTheCheckOnTheSelectedDrive()
    {
      using StandInDrives drives = new StandInDrives();
      drives.Attach('e');
      using ssdControl ssd = new ssdControl();
      ssd.driveSearch();
      ssd.SELECTED_DRIVE = StandInDrives.Slot('e');

      Assert.True(ssd.refreshUpdate(false, new DateTime(2026, 3, 5, 9, 7, 3)));
      ssd.getIdentifyData(ssd.SELECTED_DRIVE);

      Assert.Equal("2026/03/05 09:07", ssd.identifyData[8]);
      Assert.Equal(1, ssd.IsThereError());
      Assert.Equal(new[] { 1, 0 }, ssd.ERR_CODE);
    }

    [Fact]
    public void Writes_ChangeOnlyTheirOwnField()
    {
      using StandInDrives drives = new StandInDrives();
      drives.Attach('e', StandInDrives.OUR_PRODUCT, (0, "reserved"), (11, "1"), (12, "2"));
      using ssdControl ssd = new ssdControl();
      ssd.driveSearch();

      Assert.True(ssd.beforeWrite(@"E:\dir"));
      Assert.Equal("0".PadRight(16), drives.Field('e', 11));
      Assert.True(ssd.RecStartDate(@"E:\dir"));
      Assert.Equal(DateTime.Today.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture).PadRight(16), drives.Field('e', 10));
      Assert.True(ssd.afterWrite(@"E:\dir"));
      Assert.Equal("1".PadRight(16), drives.Field('e', 11));
      Assert.Equal("reserved".PadRight(16), drives.Field('e', 0));
      Assert.Equal("2".PadRight(16), drives.Field('e', 12));

      Assert.False(ssd.beforeWrite(@"F:\dir"));
      Assert.False(ssd.afterWrite(@"F:\dir"));
      Assert.False(ssd.RecStartDate(@"F:\dir"));
    }

    [Fact]
    public void DriveGone_FailsTheChecksAndEmptiesTheIdentifyData()
    {
      using StandInDrives drives = new StandInDrives();
      drives.Attach('e', StandInDrives.OUR_PRODUCT, (9, "OK"));
      using ssdControl ssd = new ssdControl();
      ssd.driveSearch();
      int e = StandInDrives.Slot('e');
      Assert.True(ssd.USBcheck(e));
      Assert.True(ssd.getIdentifyData(e));

      drives.Detach('e');

      Assert.False(ssd.USBcheck(e));
      Assert.False(ssd.getIdentifyData(e));
      Assert.Equal("", ssd.identifyData[9]);
      Assert.False(ssd.beforeWrite(@"E:\"));
    }
  }
}
