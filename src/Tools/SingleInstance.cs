using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using System.Windows;

namespace anyPDF.Tools
{
    /// <summary>
    /// Implemented by the application that receives the command line of a later launch.
    /// </summary>
    public interface ISingleInstanceApp
    {
        /// <summary>
        /// Called on the UI thread with a later launch's whole command line (element 0 is the
        /// executable).
        /// </summary>
        bool SignalExternalCommandLineArgs(IList<string> args);
    }

    /// <summary>
    /// Keeps one instance per user: the first launch owns a named mutex and listens on a named pipe;
    /// a later launch sends its command line through the pipe, one argument a line, and exits.
    /// </summary>
    public static class SingleInstance<TApplication> where TApplication : Application, ISingleInstanceApp
    {
        /// <summary>
        /// How long a later launch waits for the first instance to take its command line.
        /// </summary>
        private const int ConnectTimeoutMilliseconds = 3000;

        private static Mutex singleInstanceMutex;
        private static CancellationTokenSource listening;

        /// <summary>
        /// True for the first launch, which then listens for later launches; a later launch sends
        /// its command line to the first instance and gets false.
        /// </summary>
        public static bool InitializeAsFirstInstance(string uniqueName)
        {
            // Per user: the mutex and the pipe carry the user name.
            string applicationIdentifier = uniqueName + "_" + Environment.UserName;
            string pipeName = applicationIdentifier + "_SingleInstancePipe";

            Mutex mutex = new Mutex(true, applicationIdentifier, out bool firstInstance);
            if (firstInstance)
            {
                singleInstanceMutex = mutex;
                listening = new CancellationTokenSource();
                CancellationToken cancellationToken = listening.Token;
                new Thread(() => Listen(pipeName, cancellationToken)) { IsBackground = true }.Start();
            }
            else
            {
                mutex.Dispose();
                SignalFirstInstance(pipeName, Environment.GetCommandLineArgs());
            }
            return firstInstance;
        }

        /// <summary>
        /// Stops listening and releases the mutex; called by the first instance on exit.
        /// </summary>
        public static void Cleanup()
        {
            if (listening != null)
            {
                listening.Cancel();
                listening = null;
            }
            if (singleInstanceMutex != null)
            {
                singleInstanceMutex.ReleaseMutex();
                singleInstanceMutex.Dispose();
                singleInstanceMutex = null;
            }
        }

        /// <summary>
        /// Takes one launch's command line after another and hands it to the application on its UI
        /// thread, until Cleanup cancels the wait.
        /// </summary>
        private static void Listen(string pipeName, CancellationToken cancellationToken)
        {
            try
            {
                while (true)
                {
                    using (NamedPipeServerStream server = new NamedPipeServerStream(pipeName, PipeDirection.In, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
                    {
                        // Throws when Cleanup cancels, which ends listening.
                        server.WaitForConnectionAsync(cancellationToken).Wait();

                        List<string> args = new List<string>();
                        using (StreamReader reader = new StreamReader(server, Encoding.UTF8))
                        {
                            string line;
                            while ((line = reader.ReadLine()) != null)
                            {
                                args.Add(line);
                            }
                        }

                        // Null only while the first instance has not built its App yet.
                        Application application = Application.Current;
                        if (application != null)
                        {
                            application.Dispatcher.BeginInvoke(new Action(() => ((TApplication)Application.Current).SignalExternalCommandLineArgs(args)));
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sends the command line to the first instance, one argument a line. If the first instance
        /// does not answer in time, the later launch exits without it.
        /// </summary>
        private static void SignalFirstInstance(string pipeName, IList<string> args)
        {
            try
            {
                using (NamedPipeClientStream client = new NamedPipeClientStream(".", pipeName, PipeDirection.Out))
                {
                    client.Connect(ConnectTimeoutMilliseconds);
                    using (StreamWriter writer = new StreamWriter(client, Encoding.UTF8))
                    {
                        foreach (string arg in args)
                        {
                            writer.WriteLine(arg);
                        }
                    }
                }
            }
            catch
            {
            }
        }
    }
}
