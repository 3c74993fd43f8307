/*
 * Holds one PDFFileStructure, created fresh in the constructor and replaceable through the Parser
 * property, for the surrounding file context.
 */
using GARSALIX.Components.PDF4NET.FileStructure;

namespace GARSALIX.Components.PDF4NET.FileContext
{
    internal class PDFFileContext
    {
        internal PDFFileContext()
        {
            m_Parser = new PDFFileStructure();
        }

        internal PDFFileStructure Parser
        {
            get { return m_Parser; }
            set { m_Parser = value; }
        }

        private PDFFileStructure m_Parser;
    }
}
