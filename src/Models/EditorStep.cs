/*
 * Records one editor action: its step type, the image pages it touched, and an old and new
 * position. It is a plain holder without change notifications. The constructor gives it an empty
 * page collection, so callers can add pages at once.
 */
using anyPDF.Tools;
using System.Collections.ObjectModel;


namespace anyPDF.Models
{
    public class EditorStep
    {
        private EditorStepType stepType;
        private ObservableCollection<ImagePage> affectedImagePages;
        /// <summary>
        /// Old and new positions are plain integers with no range checks here; keeping them valid
        /// is left to the code that fills the step.
        /// </summary>
        private int oldPosition;
        private int newPosition;


        public EditorStepType StepType
        {
            get { return stepType; }
            set { stepType = value; }
        }
        public ObservableCollection<ImagePage> AffectedImagePages
        {
            get { return affectedImagePages; }
            set {  affectedImagePages = value; }
        }
        public int OldPosition
        {
            get { return oldPosition; }
            set { oldPosition = value; }
        }
        public int NewPosition
        {
            get { return newPosition; }
            set { newPosition = value; }
        }


        public EditorStep()
        {
            this.affectedImagePages = new ObservableCollection<ImagePage>();
        }
    }
}
