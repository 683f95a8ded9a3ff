/*
 * Pairs a PrintDocumentPageRange value with a display name, for example to list range choices; it
 * is a plain holder without change notifications.
 */
using anyPDF.Tools;


namespace anyPDF.Models
{
    public class PrintDocumentPageRangeObject
    {
        private PrintDocumentPageRange range;
        private string name;


        public PrintDocumentPageRange Range
        {
            get { return range; }
            set { range = value; }
        }
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
    }
}
