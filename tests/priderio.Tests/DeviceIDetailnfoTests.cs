using System.Collections.Generic;
using ResidentApplication;
using Xunit;

namespace priderio.Tests
{
  public class DeviceIDetailnfoTests
  {
    [Theory]
    [InlineData("D_id")]
    [InlineData("D_value")]
    [InlineData("D_description")]
    public void SettingAProperty_NotifiesItsOwnName(string property)
    {
      DeviceIDetailnfo row = new DeviceIDetailnfo();
      List<string> changed = new List<string>();
      row.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);

      typeof(DeviceIDetailnfo).GetProperty(property).SetValue(row, "12");

      Assert.Contains(property, changed);
    }
  }
}
