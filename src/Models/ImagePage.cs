/*
 * Represents one page in the editor. It pairs a PdfSharp page, a preview image, a PDF Clown page
 * and the page's form fields, and tracks its index, editor index, rotation and removal mark.
 * Property setters raise PropertyChanged. Fields added through AddField are watched, so a field's
 * value change sets AnyFieldValueChanged. Rotation changes in steps of 90 degrees through
 * rotateLeft and rotateRight.
 */
using System.Windows.Media.Imaging;
using System.ComponentModel;
using System.Collections.ObjectModel;
using PdfSharp.Pdf;
using System;
using org.pdfclown.documents;

namespace anyPDF.Models
{
    public class ImagePage : INotifyPropertyChanged
    {
        private PdfPage pdfPage;
        private BitmapImage image;
        private int index;
        private int editorIndex;
        private int rotationAngle;
        private bool toBeRemoved;
        private bool anyFieldValueChanged;
        private Page pdfClownPage;
        private ObservableCollection<PdfField> pdfFields;

        /// <summary>
        /// The setter neither notifies nor subscribes, so fields put in by replacing the collection
        /// or by calling PdfFields.Add directly do not set AnyFieldValueChanged; only AddField
        /// wires that up.
        /// </summary>
        public ObservableCollection<PdfField> PdfFields { get => pdfFields; set => pdfFields = value; }

        public PdfPage PdfPage
        {
            get { return pdfPage; }
            set
            {
                pdfPage = value;
                OnPropertyChanged("PdfPage");
            }
        }

        public BitmapImage Image
        {
            get { return image; }
            set
            {
                image = value;
                OnPropertyChanged("Image");
            }
        }
        public int Index
        {
            get { return index; }
            set
            {
                index = value;
                OnPropertyChanged("Index");
            }
        }

        public int EditorIndex
        {
            get { return editorIndex; }
            set
            {
                editorIndex = value;
                OnPropertyChanged("EditorIndex");
            }
        }

        public int RotationAngle
        {
            get { return rotationAngle; }
            set
            {
                rotationAngle = value;
                OnPropertyChanged("RotationAngle");
            }
        }

        public bool ToBeRemoved
        {
            get { return toBeRemoved; }
            set
            {
                toBeRemoved = value;
                OnPropertyChanged("ToBeRemoved");
            }
        }

        public bool AnyFieldValueChanged
        {
            get { return anyFieldValueChanged; }
            set
            {
                anyFieldValueChanged = value;
                OnPropertyChanged("AnyFieldValueChanged");
            }
        }

        public Page PdfClownPage
        {
            get { return pdfClownPage; }
            set
            {
                pdfClownPage = value;
                OnPropertyChanged("PdfClownPage");
            }
        }
        /// <summary>
        /// Both read through PdfPage, so they throw if PdfPage is null, and they raise no
        /// notification of their own when PdfPage changes.
        /// </summary>
        public double PdfPageWidth => PdfPage.Width;
        public double PdfPageHeight => PdfPage.Height;
        /// <summary>
        /// PdfFields starts as an empty collection so AddField can be called right after
        /// construction.
        /// </summary>
        public ImagePage()
        {
            this.rotationAngle = 0;
            this.toBeRemoved = false;
            this.anyFieldValueChanged = false;
            this.PdfFields = new ObservableCollection<PdfField>();
        }
        /// <summary>
        /// The handler is attached on every call, so adding the same field twice attaches it twice;
        /// the flag still only becomes true.
        /// </summary>
        public void AddField(PdfField field)
        {
            field.PropertyChanged += OnFieldPropertyChanged;
            PdfFields.Add(field);
        }
        /// <summary>
        /// The angle is not wrapped: three left turns from 0 give -270, not 90, so any consumer
        /// that needs 0 to 359 has to reduce it modulo 360.
        /// </summary>
        public void rotateLeft()
        {
            rotationAngle -= 90;
            OnPropertyChanged("RotationAngle");
        }

        /// <summary>
        /// Likewise unbounded: four right turns from 0 give 360.
        /// </summary>
        public void rotateRight()
        {
            rotationAngle += 90;
            OnPropertyChanged("RotationAngle");
        }

        /// <summary>
        /// Only FieldValueChanged notifications count. The flag is never reset here, so it stays true until a
        /// caller clears it.
        /// </summary>
        private void OnFieldPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Eventuell wird Field (z. B. Text-/ Checkbox) verändert user input, selected index, checkbox value etc.
            // wichtig zu wissen für speichervorgang falls Änderungen in Feld => wert neu setzen. 
            if (e.PropertyName == "FieldValueChanged")
                AnyFieldValueChanged = true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
