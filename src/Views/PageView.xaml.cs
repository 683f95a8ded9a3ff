using System.Windows.Controls;

namespace anyPDF.Views
{
    public partial class PageView : UserControl
    {
        /// <summary>
        /// Displays one rendered page image and has no logic of its own.
        /// </summary>
        public PageView()
        {
            InitializeComponent();
        }
    }
}
