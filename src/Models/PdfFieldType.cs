namespace anyPDF.Models
{
    /// <summary>
    /// The form fields the page view can edit: text boxes and check boxes.
    /// </summary>
    public enum PdfFieldType
    {
        Text,
        CheckBox
    }
}
