using anyPDF.Models;
using anyPDF.ViewModels.Commands.FullscreenCommands;
using System;
using System.Linq;

namespace anyPDF.ViewModels
{
    /// <summary>
    /// View model for the fullscreen view. It shows the pages of one document and moves the
    /// document's current page.
    /// </summary>
    public class FullscreenViewModel : Interfaces.IViewModel
    {
        #region Properties

        public Document Document { get; set; }

        public FullscreenSettings FullscreenSettings { get; set; }

        public PreviousImagePageCommand PreviousImagePageCommand { get; set; }

        public NextImagePageCommand NextImagePageCommand { get; set; }

        public SetCurrentImagePageCommand SetCurrentImagePageCommand { get; set; }

        public ToggleOnePageModeCommand ToggleOnePageModeCommand { get; set; }

        public CloseFullscreenCommand CloseFullscreenCommand { get; set; }

        /// <summary>
        /// Raised when the previous or next page becomes the current page, so the view can show it.
        /// </summary>
        public event Action<ImagePage> CurrentImagePageHasChanged;

        public event Action FullscreenCanBeClosed;

        #endregion

        #region Builder

        /// <summary>
        /// A document without a current page starts at its first page.
        /// </summary>
        public FullscreenViewModel(Document document)
        {
            Document = document;
            FullscreenSettings = new FullscreenSettings();

            if (Document.CurrentImagePage == null)
            {
                Document.CurrentImagePage = Document.ImagePages.FirstOrDefault();
            }

            CreateCommands();
        }

        #endregion

        #region Tools

        public void CreateCommands()
        {
            PreviousImagePageCommand = new PreviousImagePageCommand(this);
            NextImagePageCommand = new NextImagePageCommand(this);
            SetCurrentImagePageCommand = new SetCurrentImagePageCommand(this);
            ToggleOnePageModeCommand = new ToggleOnePageModeCommand(this);
            CloseFullscreenCommand = new CloseFullscreenCommand(this);
        }

        private int CurrentPosition()
        {
            return Document.ImagePages.IndexOf(Document.CurrentImagePage);
        }

        #endregion

        #region Methods

        public bool CanGoToPreviousImagePage()
        {
            return CurrentPosition() > 0;
        }

        public bool CanGoToNextImagePage()
        {
            return CurrentPosition() < Document.ImagePages.Count - 1;
        }

        public void PreviousImagePage()
        {
            if (CanGoToPreviousImagePage())
            {
                Document.CurrentImagePage = Document.ImagePages[CurrentPosition() - 1];
                CurrentImagePageHasChanged?.Invoke(Document.CurrentImagePage);
            }
        }

        public void NextImagePage()
        {
            if (CanGoToNextImagePage())
            {
                Document.CurrentImagePage = Document.ImagePages[CurrentPosition() + 1];
                CurrentImagePageHasChanged?.Invoke(Document.CurrentImagePage);
            }
        }

        /// <summary>
        /// The view calls this while scrolling, with the page it shows most of. It raises no
        /// CurrentImagePageHasChanged, since that event makes the view scroll to the page again.
        /// </summary>
        public void SetCurrentImagePage(ImagePage imagePage)
        {
            Document.CurrentImagePage = imagePage;
        }

        public void ToggleOnePageMode()
        {
            FullscreenSettings.OnePageMode = !FullscreenSettings.OnePageMode;
        }

        public void CloseFullscreen()
        {
            FullscreenCanBeClosed?.Invoke();
        }

        #endregion
    }
}
