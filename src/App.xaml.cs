using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using anyPDF.Services;
using anyPDF.Tools;
using anyPDF.ViewModels;
using ErrorHandling;

namespace anyPDF
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application, ISingleInstanceApp
    {
        /// <summary>
        /// Main loaded & shared ViewModel
        /// </summary>
        public MainViewModel MainViewModel;

        /// <summary>
        /// Makes the App a single instance app, otherwise Application_Startup is fired.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            // Only the first instance builds and runs the App; later launches pass their arguments
            // to it through SignalExternalCommandLineArgs and exit.
            if (SingleInstance<App>.InitializeAsFirstInstance("UNIQUE_APPLICATION_SIGNATURE"))
            {
                var application = new App();

                application.InitializeComponent();
                application.Run();

                // Allow single instance code to perform cleanup operations
                SingleInstance<App>.Cleanup();
            }
        }

        /// <summary>
        /// Handles AppStartup
        /// Shows up Splash Screen, loads Main Ui and acts according to cmd parameters
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // show up splash screen
            SplashScreen splashScreen = new SplashScreen("Images/splash.png");
            // Both flags true: the splash closes by itself with a fade once the main window is
            // active.
            splashScreen.Show(true, true);


            // ------- Load Window and ViewModel

            MainViewModel = new MainViewModel();
            // The window is created early, but it gets its DataContext only just before Show so
            // that MainWindow_Loaded finds the view model.
            PdfEditorMainWindow window = new PdfEditorMainWindow();

            // check for update
            UpdateManager.Manage();

            // Manage User
            UserManager.Manage();


            // Language
            MainViewModel.SetLanguageIfSaved();


            // load documents from last session
            MainViewModel.OpenDocumentsFromLastSession();


            // Handle command line parameters
            // Open pdf by commandline pass
            ProcessOpenFileArgument(MainViewModel);

            // Only gives feedback; opening documents does not depend on this check.
            if (!SystemChecker.IAmTheDefaultProgram())
            {
                MainViewModel.GiveFeedback(FeedbackTypes.DefaultProgram);
            }

            // Open
            window.DataContext = MainViewModel;
            window.Show();


            // Start NamedPipe Client
            StartNamedPipeClient(MainViewModel);
        }

        private void ProcessOpenFileArgument(MainViewModel viewModel)
        {
            // Index 0 is the executable path, so the file to open is at index 1; any further
            // arguments are ignored.
            var args = Environment.GetCommandLineArgs();
            if (args.Length > 1)
            {
                viewModel.OpenDocumentAndNavigate(args[1]);
            }
        }

        private void StartNamedPipeClient(MainViewModel viewModel)
        {
            try
            {
                // Background thread, so the blocking Connect and ReadLine calls do not keep the
                // process alive after the UI exits.
                new Thread(() =>
                {
                    try
                    {
                        // Connect to the pipe or wait until the pipe is available.
                        NamedPipeClientStream pipeClient = new NamedPipeClientStream("aPDFPipe");
                        // Blocks with no timeout until a server creates the pipe.
                        pipeClient.Connect();

                        StreamReader stream = new StreamReader(pipeClient);
                        while (true)
                        {
                            // After the server disconnects, the old stream and pipe are disposed
                            // and the thread waits again for a new connection.
                            if (!pipeClient.IsConnected)
                            {
                                pipeClient.Dispose();
                                stream.Dispose();
                                pipeClient = new NamedPipeClientStream("aPDFPipe");
                                pipeClient.Connect();
                                stream = new StreamReader(pipeClient);
                            }

                            // Returns null at end of stream; null and blank lines are ignored.
                            var message = stream.ReadLine();
                            if (!string.IsNullOrWhiteSpace(message))
                            {
                                // The view model is UI-bound, so each message is marshalled to the
                                // dispatcher thread; Invoke waits until the dialog call returns. A
                                // failing dialog ends only this message, not the listener.
                                try
                                {
                                    Application.Current.Dispatcher.Invoke(() => viewModel.OpenPdfFromUrlDialog(message));
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                })
                { IsBackground = true }.Start();
            }
            catch
            {
            }
        }

        private void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // The dialog opens before logging, so the message appears even if the report is slow.
            DialogService.OpenFeedbackDialog("anyPDF has stopped working:\n" + e.Exception.Message, false);
            ErrorHandling.ErrorHandling.LogError(e.Exception, "Application_DispatcherUnhandledException", true);
            // Marks the exception handled so the application keeps running instead of terminating.
            e.Handled = true;
        }

        public bool SignalExternalCommandLineArgs(System.Collections.Generic.IList<string> args)
        {
            // pdf by double click on the pdf file
            if (args.Count > 1)
            {
                // The same index rule as at startup applies: element 0 is the executable.
                MainViewModel.OpenDocumentAndNavigate(args[1]);
            }
            // Activate alone does not restore a minimized window.
            if (MainWindow.WindowState == WindowState.Minimized) MainWindow.WindowState = WindowState.Normal;
            MainWindow.Activate();
            return true;
        }
    }
}
