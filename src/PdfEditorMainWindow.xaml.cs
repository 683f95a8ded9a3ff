using anyPDF.ViewModels;
using System.ComponentModel;
using System.Windows;

namespace anyPDF
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class PdfEditorMainWindow : Window
    {
        /// <summary>
        /// PDF-Editor.Net main window
        /// </summary>
        public PdfEditorMainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Loaded Main Window
        /// We need this for binding properties to MainWindow
        /// </summary>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // bind propertychanged to viewmodel
            MainViewModel mainViewModel = (MainViewModel)this.DataContext;
            // DataContext is null when the window is shown without a view model; then no handler
            // is attached.
            if (mainViewModel != null)
            {
                mainViewModel.PropertyChanged += MainViewModel_PropertyChanged;
            }
        }
        private WindowState desiredWindowState;
        public WindowState DesiredWindowState { get { return desiredWindowState; } set { desiredWindowState = value; } }

        /// <summary>
        /// Bound to the viewmodel
        /// </summary>
        private void MainViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentViewModel")
            {
                MainViewModel senderViewModel = (MainViewModel)sender;

                // enter or leave fullscreen
                if (senderViewModel.CurrentViewModel.GetType() == typeof(FullscreenViewModel))
                {
                    // The state from before fullscreen is remembered so the branch below can
                    // restore it.
                    DesiredWindowState = this.WindowState;
                    // Back to Normal first so that the switch to Maximized is applied again with
                    // the borderless style.
                    this.WindowState = WindowState.Normal;
                    this.WindowStyle = WindowStyle.None;
                    this.WindowState = WindowState.Maximized;
                }
                else if (senderViewModel.CurrentViewModel.GetType() == typeof(EditorViewModel))
                {
                    // Records the state only, so the restore path later returns to it.
                    DesiredWindowState = this.WindowState;
                }
                else
                {
                    // Any other view leaves fullscreen by restoring the remembered state and the
                    // standard border.
                    this.WindowState = DesiredWindowState;
                    this.WindowStyle = WindowStyle.SingleBorderWindow;
                }
            }
        }

        /// <summary>
        /// Determine if the document was changed and indicates if exit must be cancelled to do user-prompt actions
        /// </summary>
        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            MainViewModel viewModel = (MainViewModel)this.DataContext;
            if (viewModel != null)
            {
                bool exitAllowed = viewModel.ApplicationExitChecklist();
                // Exit goes ahead only if the view model's checklist allows it; without a view
                // model closing is never cancelled.
                e.Cancel = !exitAllowed;
            }
        }
    }
}
