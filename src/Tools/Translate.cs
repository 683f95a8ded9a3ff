/*
 * Declares a subclass of WPF's Binding that adds no members of its own.
 */
using anyPDF.Resources;

namespace anyPDF.Tools
{
   public class Translate : System.Windows.Data.Binding
   {
   }
}
