// Stand-in for the Tesseract wrapper library (used by MainViewModel.DoOcr): TesseractEngine, EngineMode,
// Pix and Page. No OCR engine is built in; Process runs the installed `tesseract` program.
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace Tesseract
{
    public enum EngineMode
    {
        Default
    }

    /// <summary>
    /// An image to read, named by its file.
    /// </summary>
    public class Pix : IDisposable
    {
        private Pix(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public static Pix LoadFromFile(string path)
        {
            return new Pix(path);
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// The text read from one image.
    /// </summary>
    public class Page : IDisposable
    {
        private readonly string text;

        internal Page(string text)
        {
            this.text = text;
        }

        public string GetText()
        {
            return text;
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Reads images with `tesseract image stdout -l language [--tessdata-dir dataPath]`.
    /// </summary>
    public class TesseractEngine : IDisposable
    {
        private readonly string dataPath;
        private readonly string language;

        public TesseractEngine(string dataPath, string language, EngineMode engineMode)
        {
            this.dataPath = dataPath;
            this.language = language;
        }

        /// <summary>
        /// Runs the program and gives its standard output; a failure to start or a non-zero exit
        /// throws with the program's message.
        /// </summary>
        public Page Process(Pix image)
        {
            string arguments = "\"" + image.Path + "\" stdout -l \"" + language + "\"";
            // The data folder is given only when it exists; otherwise the program's own is used.
            if (Directory.Exists(dataPath))
            {
                arguments += " --tessdata-dir \"" + dataPath + "\"";
            }

            var startInfo = new ProcessStartInfo("tesseract", arguments)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardOutputEncoding = Encoding.UTF8
            };
            using (System.Diagnostics.Process process = System.Diagnostics.Process.Start(startInfo))
            {
                var error = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                {
                    throw new InvalidOperationException("tesseract failed: " + error.Result.Trim());
                }
                return new Page(output);
            }
        }

        public void Dispose()
        {
        }
    }
}
