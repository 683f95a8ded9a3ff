/*
 * Holds the fullscreen one-page-mode choice and notifies bindings whenever it is assigned.
 */
using System.ComponentModel;


namespace anyPDF.Models
{
    public class FullscreenSettings : INotifyPropertyChanged
    {
        private bool onePageMode;


        public bool OnePageMode
        {
            get { return onePageMode; }
            set
            {
                // The notification is raised even when the value is unchanged.
                onePageMode = value;
                OnPropertyChanged("OnePageMode");
            }
        }



        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
