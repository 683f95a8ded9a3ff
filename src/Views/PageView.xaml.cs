using System.Windows.Controls;

namespace anyPDF.Views
{
    public partial class PageView : UserControl
    {
        /// <summary>
        /// Displays one rendered page image (its DataContext is an ImagePage) with the page's form
        /// fields as editable boxes over it, and has no logic of its own.
        /// </summary>
        public PageView()
        {
            InitializeComponent();
        }
    }
}
