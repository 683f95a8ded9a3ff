/*
 * Tests fullscreen page navigation by wrapping a three-page document in a FullscreenViewModel and
 * running its Next, Previous and SetCurrent commands as the view would. The view model moves the
 * document's own CurrentImagePage, so every check reads the page from the document rather than
 * from the view model. The CurrentImagePageHasChanged event is recorded to show which commands
 * announce the new page. A last test switches MainViewModel into fullscreen and back.
 */
using anyPDF.Models;
using anyPDF.ViewModels;
using System.Collections.Generic;
using Xunit;

namespace anyPDF.Tests
{
    /// <summary>
    /// The fullscreen view model, driven through its commands as FullscreenView calls them.
    /// </summary>
    public class FullscreenViewModelTests
    {
        /// <summary>
        /// Each page carries only an Index (0, 1, 2) and no PdfPage, because the tests compare
        /// pages by reference with Assert.Same and never look at their content.
        /// </summary>
        private static Document CreateDocument()
        {
            var document = new Document();
            for (int i = 0; i < 3; i++)
            {
                document.AddImagePage(new ImagePage { Index = i });
            }
            return document;
        }

        [Fact]
        public void NextAndPrevious_MoveAlongThePages_AndStopAtTheEnds()
        {
            var document = CreateDocument();
            var viewModel = new FullscreenViewModel(document);
            // Captured once so later assertions can check that the current page is the very same
            // ImagePage object from this list.
            var pages = document.ImagePages;

            // A document without a current page starts at its first page.
            Assert.Same(pages[0], document.CurrentImagePage);
            // At page 0 there is nothing before it, so Previous is disabled while Next is enabled.
            Assert.False(viewModel.PreviousImagePageCommand.CanExecute(null));
            Assert.True(viewModel.NextImagePageCommand.CanExecute(null));

            // Two steps go from page 0 to 1 to 2; at the last page the enabled states flip.
            viewModel.NextImagePageCommand.Execute(null);
            viewModel.NextImagePageCommand.Execute(null);
            Assert.Same(pages[2], document.CurrentImagePage);
            Assert.False(viewModel.NextImagePageCommand.CanExecute(null));
            Assert.True(viewModel.PreviousImagePageCommand.CanExecute(null));

            viewModel.PreviousImagePageCommand.Execute(null);
            Assert.Same(pages[1], document.CurrentImagePage);
        }

        [Fact]
        public void NextAndPrevious_RaiseTheEventWithTheNewPage_SetCurrentDoesNot()
        {
            var document = CreateDocument();
            var viewModel = new FullscreenViewModel(document);
            var pages = document.ImagePages;
            var shownPages = new List<ImagePage>();
            // Keeps every page the event hands out, in order, so both how many times it fires and
            // which page it carries can be checked.
            viewModel.CurrentImagePageHasChanged += page => shownPages.Add(page);

            viewModel.NextImagePageCommand.Execute(null);
            viewModel.PreviousImagePageCommand.Execute(null);
            // Next from 0 gives pages[1], then Previous gives pages[0], so one event fires for
            // each navigation step.
            Assert.Equal(new[] { pages[1], pages[0] }, shownPages);

            // The view sets the current page while scrolling; navigating back would make it jump.
            Assert.True(viewModel.SetCurrentImagePageCommand.CanExecute(pages[2]));
            viewModel.SetCurrentImagePageCommand.Execute(pages[2]);
            Assert.Same(pages[2], document.CurrentImagePage);
            // The count stays at 2 because SetCurrent moves the page without raising the event.
            Assert.Equal(2, shownPages.Count);
            // Next is disabled here because CanExecute follows the page set by SetCurrent, which
            // is the last page.
            Assert.False(viewModel.NextImagePageCommand.CanExecute(null));
        }

        [Fact]
        public void OpenFullscreen_ShowsTheFullscreen_CloseGoesBack()
        {
            var mainViewModel = new MainViewModel();

            // The document goes in as the command parameter, and CurrentViewModel switches to a
            // new FullscreenViewModel.
            mainViewModel.OpenFullscreenCommand.Execute(CreateDocument());
            var fullscreen = Assert.IsType<FullscreenViewModel>(mainViewModel.CurrentViewModel);
            fullscreen.CloseFullscreenCommand.Execute(null);

            // Closing fullscreen puts the MainViewModel itself back as the current view model.
            Assert.Same(mainViewModel, mainViewModel.CurrentViewModel);
        }
    }
}
