using anyPDF.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace anyPDF.Views
{
    /// <summary>
    /// The page editor's view. Its DataContext is the EditorViewModel.
    /// </summary>
    public partial class EditorView : UserControl
    {
        public EditorView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Listens to the editor's NewImagePageAdded while it is the DataContext.
        /// </summary>
        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var oldViewModel = e.OldValue as EditorViewModel;
            if (oldViewModel != null)
            {
                oldViewModel.NewImagePageAdded -= EditorViewModel_NewImagePageAdded;
            }

            var viewModel = e.NewValue as EditorViewModel;
            if (viewModel != null)
            {
                viewModel.NewImagePageAdded += EditorViewModel_NewImagePageAdded;
            }
        }

        /// <summary>
        /// The event comes before the pages are added, so the list scrolls to its last page only
        /// once the new pages are laid out.
        /// </summary>
        private void EditorViewModel_NewImagePageAdded()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (PagesListBox.Items.Count > 0)
                {
                    PagesListBox.ScrollIntoView(PagesListBox.Items[PagesListBox.Items.Count - 1]);
                }
            }), DispatcherPriority.Background);
        }
    }
}
