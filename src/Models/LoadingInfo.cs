/*
 * Drives a loading indicator. Start() shows an indeterminate busy state, Start(int) shows a
 * determinate bar from 0 toward a maximum, and Stop() returns to idle. Each method assigns all
 * four properties through their setters, so one call raises four notifications. Value is not
 * clamped to MaxValue here; callers advance it themselves.
 */
using System.ComponentModel;


namespace anyPDF.Models
{
    public class LoadingInfo : INotifyPropertyChanged
    {
        private bool loading;
        private bool isIndeterminate;
        private int maxValue;
        private int value;


        public bool Loading
        {
            get { return loading; }
            set
            {
                loading = value;
                OnPropertyChanged("Loading");
            }
        }
        public bool IsIndeterminate
        {
            get { return isIndeterminate; }
            set
            {
                isIndeterminate = value;
                OnPropertyChanged("IsIndeterminate");
            }
        }
        public int MaxValue
        {
            get { return maxValue; }
            set
            {
                maxValue = value;
                OnPropertyChanged("MaxValue");
            }
        }
        public int Value
        {
            get { return value; }
            set
            {
                this.value = value;
                OnPropertyChanged("Value");
            }
        }


        /// <summary>
        /// Begins in the same idle state that Stop leaves behind.
        /// </summary>
        public LoadingInfo()
        {
            Loading = false;
            IsIndeterminate = true;
            MaxValue = 0;
            Value = 0;
        }
        public void Start()
        {
            Loading = true;
            IsIndeterminate = true;
            MaxValue = 0;
            Value = 0;
        }
        /// <summary>
        /// For example, Start(10) sets Loading true, IsIndeterminate false, MaxValue 10 and Value
        /// 0; the caller then raises Value step by step toward 10.
        /// </summary>
        public void Start(int maxValue)
        {
            Loading = true;
            IsIndeterminate = false;
            MaxValue = maxValue;
            Value = 0;
        }
        public void Stop()
        {
            Loading = false;
            IsIndeterminate = true;
            MaxValue = 0;
            Value = 0;
        }





        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
