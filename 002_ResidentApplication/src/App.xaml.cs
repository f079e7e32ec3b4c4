using System.Windows;

namespace ResidentApplication
{
    /// <summary>
    /// ウインドウを持たずに起動し、タスクトレイのアイコンだけを置く（終了はメニューの「終了」）
    /// </summary>
    public partial class App : Application
    {
        private NotifyIconWrapper notifyIconWrapper;

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            this.notifyIconWrapper = new NotifyIconWrapper();
        }
    }
}
