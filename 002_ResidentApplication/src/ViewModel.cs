using System.ComponentModel;

namespace ResidentApplication
{
    /// <summary>
    /// ユーティリティー画面の DataContext。検査の進捗（%）を持つ
    /// </summary>
    public class ViewModel : INotifyPropertyChanged
    {
        private int progress;

        public event PropertyChangedEventHandler PropertyChanged;

        public int Progress
        {
            get { return this.progress; }
            set
            {
                this.progress = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.Progress)));
            }
        }
    }
}
