namespace anyPDF.Interfaces
{
    /// <summary>
    /// Marks a view model that the main window can show as its CurrentViewModel.
    /// </summary>
    public interface IViewModel
    {
    }
}
