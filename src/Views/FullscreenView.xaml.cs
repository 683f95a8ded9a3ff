using anyPDF.Models;
using anyPDF.ViewModels;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace anyPDF.Views
{
    public partial class FullscreenView : UserControl
    {
        public FullscreenView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The subscription is made here rather than in the constructor because the DataContext is
        /// only set once the view is loaded. Focusing the button gives the key handlers a starting
        /// focus.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var viewModel = (FullscreenViewModel)this.DataContext;
            if (viewModel != null)
            {
                viewModel.CurrentImagePageHasChanged += ViewModel_CurrentImagePageHasChanged;
            }
            TogglePageModeButton.Focus();
        }

        private void FullscreenScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            SelectMostVisibleItem((ScrollViewer)sender, FullscreenItemsControl);
        }

        /// <summary>
        /// The arrow keys are always marked handled in one-page mode, even when the command cannot
        /// run. This stops the ScrollViewer from scrolling sideways at the first or last page.
        /// </summary>
        private void AnyElement_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var viewModel = (FullscreenViewModel)this.DataContext;
            if (viewModel.FullscreenSettings.OnePageMode)
            {
                if (e.Key == Key.Left)
                {
                    if (viewModel != null && viewModel.PreviousImagePageCommand.CanExecute(null))
                    {
                        viewModel.PreviousImagePageCommand.Execute(null);
                    }
                    e.Handled = true;
                }

                if (e.Key == Key.Right)
                {
                    if (viewModel != null && viewModel.NextImagePageCommand.CanExecute(null))
                    {
                        viewModel.NextImagePageCommand.Execute(null);
                    }
                    e.Handled = true;
                }
            }
        }

        private void ViewModel_CurrentImagePageHasChanged(ImagePage imagePage)
        {
            NavigateInItemsControl(FullscreenScrollViewer, FullscreenItemsControl, imagePage);
        }

        /// <summary>
        /// Resetting to the top first makes BringIntoView scroll relative to a known position. No
        /// container exists until the item is generated, in which case nothing happens.
        /// </summary>
        private void NavigateInItemsControl(ScrollViewer scrollViewer, ItemsControl itemsControl, ImagePage currentImagePage)
        {
            // Obter o elemento usando o ItemContainerGenerator
            var element = (FrameworkElement)itemsControl.ItemContainerGenerator.ContainerFromItem(currentImagePage);
            if (element != null)
            {
                scrollViewer.ScrollToVerticalOffset(0);
                // Faz o elemento aparecer no ScrollViewer
                element.BringIntoView();
            }
        }

        /// <summary>
        /// Picks the page with the largest visible pixel area. When areas tie, IndexOf returns the
        /// first page, so the page higher up wins.
        /// </summary>
        private void SelectMostVisibleItem(ScrollViewer scrollViewer, ItemsControl itemsControl)
        {
            // Obtém a lista de items
            var visibleAreaList = new List<int>();
            for (int i = 0; i < itemsControl.Items.Count; i++)
            {
                // Obtém os dados de cada pagina
                var imagePage = (ImagePage)itemsControl.Items[i];
                // Obtém o elemento visual do item atual
                FrameworkElement cachedItem = (FrameworkElement)itemsControl.ItemContainerGenerator.ContainerFromItem(imagePage);
                // Calcula a parte visível do item
                var visibleArea = VisibleArea(scrollViewer, cachedItem);
                // Adiciona na lista o valor da área visível
                visibleAreaList.Add(visibleArea);
            }
            // Verifica se há eventos na lista
            if (visibleAreaList.Count > 0)
            {
                // Max throws on an empty list, so the Count check above is required.
                var maxValueIndex = visibleAreaList.IndexOf(visibleAreaList.Max());
                var imagePage = (ImagePage)itemsControl.Items[maxValueIndex];

                // Acessar a propriedade CurrentImagePage
                var viewModel = (FullscreenViewModel)this.DataContext;
                if (viewModel != null && viewModel.SetCurrentImagePageCommand.CanExecute(imagePage))
                {
                    viewModel.SetCurrentImagePageCommand.Execute(imagePage);
                }
            }
        }

        /// <summary>
        /// Returns the visible area in whole pixels, truncated, for example 800 × 300.5 gives
        /// 240400. Items outside the viewport give 0.
        /// </summary>
        private int VisibleArea(FrameworkElement container, FrameworkElement item)
        {
            // Determine the size of the visible area within the container
            Rect visibleArea = new Rect(0, 0, container.ActualWidth, container.ActualHeight);

            // Determine the size and position of the item within the container
            Rect itemBounds = item.TransformToAncestor(container).TransformBounds(new Rect(0, 0, item.ActualWidth, item.ActualHeight));

            if (visibleArea.IntersectsWith(itemBounds))
            {
                // Calculate the overlap
                Rect intersection = Rect.Intersect(visibleArea, itemBounds);

                // Calculate the area of the item that is visible
                return (int)(intersection.Width * intersection.Height);
            }
            else
            {
                // The item is not visible within the container
                return 0;
            }
        }
    }
}
