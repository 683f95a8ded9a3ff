/*
 * Holds the viewer's layout state: the container size, the maximum page width and height, and a
 * zoom step. Each setter raises PropertyChanged so bound views refresh. Zoom is kept between -10
 * and 10.
 */
using System.ComponentModel;

namespace anyPDF.Models
{
    public class ViewerSettings : INotifyPropertyChanged
    {
        private double maxWidth;
        private double maxHeight;
        private int zoom;
        private double containerWidth;
        private double containerHeight;
        public double ContainerWidth
        {
            get { return containerWidth; }
            set
            {
                containerWidth = value;
                OnPropertyChanged(nameof(ContainerWidth));
            }
        }

        public double ContainerHeight
        {
            get { return containerHeight; }
            set
            {
                containerHeight = value;
                OnPropertyChanged(nameof(ContainerHeight));
            }
        }

        public double MaxWidth
        {
            get { return maxWidth; }
            set
            {
                maxWidth = value;
                OnPropertyChanged(nameof(MaxWidth));
            }
        }

        public double MaxHeight
        {
            get { return maxHeight; }
            set
            {
                maxHeight = value;
                OnPropertyChanged(nameof(MaxHeight));
            }
        }

        public int Zoom
        {
            get { return zoom; }
            set
            {
                // The value is clamped, not rejected: 15 stores 10, -12 stores -10 and 3 stores 3.
                // The notification fires in every case, even when clamping leaves zoom unchanged.
                if (value > 10)
                {
                    zoom = 10;
                }
                else if (value < -10)
                {
                    zoom = -10;
                }
                else { zoom = value; }
                OnPropertyChanged(nameof(Zoom));
            }
        }


        /// <summary>
        /// The defaults go straight into the backing fields, so construction raises no
        /// notifications. The container width and height stay 0 until they are assigned.
        /// </summary>
        public ViewerSettings()
        {
            this.maxWidth = 1000;
            this.maxHeight = 9999;
            this.zoom = 0;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
