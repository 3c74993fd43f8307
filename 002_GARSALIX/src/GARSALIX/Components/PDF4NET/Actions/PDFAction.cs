using GARSALIX.Components.PDF4NET.Cos;

namespace GARSALIX.Components.PDF4NET.Actions
{
    /// <summary>
    /// An action dictionary (/Type /Action, /S names the action type).
    /// </summary>
    public abstract class PDFAction
    {
        private PDFDictionary dictionary;

        protected PDFAction(string actionType)
        {
            this.dictionary = new PDFDictionary();
            this.dictionary.SetName("/Type", "/Action");
            this.dictionary.SetName("/S", actionType);
        }

        internal PDFAction(PDFDictionary dictionary)
        {
            this.dictionary = dictionary;
        }

        /// <summary>
        /// Wraps an action dictionary read from a file, of any type; null gives null.
        /// </summary>
        internal static PDFAction FromDictionary(PDFDictionary dictionary)
        {
            return dictionary != null ? new PDFLoadedAction(dictionary) : null;
        }

        public PDFDictionary Dictionary
        {
            get { return this.dictionary; }
        }
    }

    /// <summary>
    /// An action read from a file: its dictionary is kept as it is.
    /// </summary>
    internal class PDFLoadedAction : PDFAction
    {
        internal PDFLoadedAction(PDFDictionary dictionary)
            : base(dictionary)
        {
        }
    }

    /// <summary>
    /// Go-to action: changes the view to a destination in the same document (/D).
    /// </summary>
    public class PDFGoToAction : PDFAction
    {
        private PDFPageDestination destination;

        public PDFGoToAction()
            : base("/GoTo")
        {
        }

        public PDFPageDestination Destination
        {
            get { return this.destination; }
            set
            {
                this.destination = value;
                if (value == null)
                    this.Dictionary.Remove("/D");
                else
                    this.Dictionary.SetArray("/D", value.RawDestination);
            }
        }
    }

    /// <summary>
    /// JavaScript action (/S /JavaScript).
    /// </summary>
    public class PDFJavaScriptAction : PDFAction
    {
        public PDFJavaScriptAction()
            : base("/JavaScript")
        {
        }
    }

    /// <summary>
    /// Explicit destination [page /XYZ left top zoom]: the page shown with the given top at the
    /// top of the window; null left and zoom keep the viewer's current values.
    /// </summary>
    public class PDFPageDestination
    {
        private PDFArray rawDestination;
        private PDFPage page;

        public PDFPageDestination()
        {
            this.rawDestination = new PDFArray();
            this.rawDestination.Add(new PDFNull());
            this.rawDestination.Add(new PDFName("/XYZ"));
            this.rawDestination.Add(new PDFNull());
            this.rawDestination.Add(new PDFNull());
            this.rawDestination.Add(new PDFNull());
        }

        internal PDFArray RawDestination
        {
            get { return this.rawDestination; }
        }

        public PDFPage Page
        {
            get { return this.page; }
            set
            {
                this.page = value;
                this.rawDestination[0] = (value != null) ? (PDFObject)value.GraphicsContainerObject : new PDFNull();
            }
        }

        public double Top
        {
            get
            {
                PDFNumber top = this.rawDestination[3] as PDFNumber;
                return top != null ? top.Value : 0;
            }
            set { this.rawDestination[3] = new PDFNumber(value); }
        }
    }
}
