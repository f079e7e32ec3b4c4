using System.Windows.Controls;

namespace ResidentApplication
{
    /// <summary>
    /// ユーティリティー画面のボタン。色は MainWindow の designButtonEnable / designButtonDisable が付ける
    /// </summary>
    public class MaterialDesignButton : Button
    {
    }
}
