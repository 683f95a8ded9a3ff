/*
 * Wraps one PdfSharp AcroForm field for an editable overlay: its field object, type, rectangle,
 * and a text or boolean value. Assigning ValueText or ValueBool marks FieldValueChanged true,
 * raising "FieldValueChanged" and then the value's own notification. Position and size are derived
 * from FieldRectangle, so they change only when the rectangle is replaced.
 */
using PdfSharp.Pdf;
using PdfSharp.Pdf.AcroForms;
using System.ComponentModel;


namespace anyPDF.Models
{
    public class PdfField : INotifyPropertyChanged
    {
        private PdfAcroField field;
        private PdfFieldType fieldType;
        private PdfRectangle fieldRectangle;
        /// <summary>
        /// Only set true by the value setters; nothing here clears it unless a caller assigns
        /// false.
        /// </summary>
        private bool fieldValueChanged;
        private string valueText;
        private bool valueBool;


        public PdfAcroField Field
        {
            get { return field; }
            set
            {
                field = value;
                OnPropertyChanged("Field");
            }
        }
        public PdfFieldType FieldType
        {
            get { return fieldType; }
            set
            {
                fieldType = value;
                OnPropertyChanged("FieldType");
            }
        }
        public PdfRectangle FieldRectangle
        {
            get { return fieldRectangle; }
            set
            {
                fieldRectangle = value;
                OnPropertyChanged("FieldRectangle");
            }
        }
        public bool FieldValueChanged
        {
            get { return fieldValueChanged; }
            set
            {
                fieldValueChanged = value;
                OnPropertyChanged("FieldValueChanged");
            }
        }
        public string ValueText
        {
            get { return valueText; }
            set
            {
                valueText = value;
                // Any assignment counts as a change, including one that fills in the initial value
                // or repeats the current one.
                this.FieldValueChanged = true;
                OnPropertyChanged("ValueText");
            }
        }
        public bool ValueBool
        {
            get { return valueBool; }
            set
            {
                valueBool = value;
                this.FieldValueChanged = true;
                OnPropertyChanged("ValueBool");
            }
        }

        /// <summary>
        /// The four coordinate and two size properties raise no notification of their own; bindings
        /// only hear "FieldRectangle" when the rectangle is replaced.
        /// </summary>
        public double Y1
        {
            get
            {
                return this.fieldRectangle.Y1;
            }
        }
        public double Y2
        {
            get
            {
                return this.fieldRectangle.Y2;
            }
        }
        public double X1
        {
            get
            {
                return this.fieldRectangle.X1;
            }
        }
        public double X2
        {
            get
            {
                return this.fieldRectangle.X2;
            }
        }
        /// <summary>
        /// Derived as X2 minus X1: for example X1 100 and X2 250 gives a width of 150. Height uses
        /// Y2 minus Y1 the same way.
        /// </summary>
        public double Width
        {
            get
            {
                return this.fieldRectangle.X2 - this.fieldRectangle.X1;
            }
        }
        public double Height
        {
            get
            {
                return this.fieldRectangle.Y2 - this.fieldRectangle.Y1;
            }
        }





        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
