/*
 * Holds device status figures and a list of detail rows for display. DeviceIDetailnfo rows raise
 * change notifications so a bound view can refresh. DeviceInfo's three-argument constructor stores
 * the three numbers, sets a fixed status text and adds twenty sample rows. The parameterless
 * constructor leaves the numbers at zero, the status string null and the row list empty.
 * DeviceInfo's own properties raise no notifications.
 */
using System.Collections.Generic;
using System.Windows;
using System.ComponentModel;
namespace ResidentApplication
{
    /// <summary>
    /// Each setter stores its value and then raises PropertyChanged for all three property names,
    /// so a bound listener re-reads the whole row whichever field changed.
    /// </summary>
    class DeviceIDetailnfo : INotifyPropertyChanged
    {
        private string _d_id;

        public string D_id
        {
            get { return _d_id; }
            set
            {
                _d_id = value;
                this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("D_id"));
                this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("D_value"));
                this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("D_description"));
            }

        }

        private string _d_value;

        public string D_value
        {
            get { return _d_value; }
            set
            {
                _d_value = value;
                this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("D_value"));
                this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("D_id"));
                this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("D_description"));
            }
        }

        private string _d_description;

        public string D_description
        {
            get { return _d_description; }
            set
            {
                _d_description = value;
                this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("D_description"));
                this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("D_id"));
                this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("D_value"));
            }
        }
        /// <summary>
        /// Null until something subscribes, and each ?.Invoke call skips raising the event while it
        /// is null.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

    }

    class DeviceInfo
    {



        private double _totalAppraisal = 0;
        private double _oddLife = 0;
        private double _spareBlock = 0;
        private string _dataUsedState;
        /// <summary>
        /// Starts as an empty list, so the getter returns a list even when the parameterless
        /// constructor is used, unless the setter is later given null.
        /// </summary>
        private List<DeviceIDetailnfo> _DeviceIDetailnfo = new List<DeviceIDetailnfo>();



        public DeviceInfo()
        {

        }

        public DeviceInfo(double v1, double v2, double v3)
        {
            _totalAppraisal = v1;
            _oddLife = v2;
            _spareBlock = v3;
            _dataUsedState = "正常です。";


            // Builds exactly twenty rows, with ids "1" through "20".
            for(int i = 0; i < 20; i++)
            {
                DeviceIDetailnfo tmp = new DeviceIDetailnfo();
                tmp.D_id = (i+1).ToString();
                // This is string concatenation, not arithmetic: for i = 3 the value is
                // "0X800000003", and for i = 12 it is "0X8000000012".
                tmp.D_value = "0X80000000" + i.ToString();
                tmp.D_description = "The number of host read commands";

                _DeviceIDetailnfo.Add(tmp);
            }
        }

        public double TotalAppraisal
        {
            get { return this._totalAppraisal; }
            set { this._totalAppraisal = value; }
        }

        public double OddLife
        {
            get { return this._oddLife; }
            set { this._oddLife = value; }
        }

        public double SpareBlock
        {
            get { return this._spareBlock; }
            set { this._spareBlock = value; }
        }

        public string DataUsedState
        {
            get { return this._dataUsedState; }
            set { this._dataUsedState = value; }
        }

        /// <summary>
        /// The setter replaces the list reference without any notification. Rows added to the list
        /// returned by the getter change this object's own list directly.
        /// </summary>
        public List<DeviceIDetailnfo> DeviceIDetailnfo
        {

            get { return this._DeviceIDetailnfo; }

            set
            {
                this._DeviceIDetailnfo = value;
            }
        }

    }
}
