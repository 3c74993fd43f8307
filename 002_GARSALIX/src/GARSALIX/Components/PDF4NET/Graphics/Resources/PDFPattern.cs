using GARSALIX.Components.PDF4NET.Cos;

namespace GARSALIX.Components.PDF4NET.Graphics.Resources
{
    /// <summary>
    /// A pattern resource; Name is the key it gets in the page's /Pattern resources.
    /// </summary>
    public abstract class PDFPattern
    {
        private string name;

        protected PDFPattern(string name)
        {
            this.name = name;
        }

        internal string Name
        {
            get { return name; }
        }
    }
}
