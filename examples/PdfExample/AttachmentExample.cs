/*
 * Turns a PDF document into a portfolio. It raises the version, defines the columns shown for each
 * attached file, adds a subfolder and two attachments whose Amount values fill that column, and
 * picks the ledger as the file shown first. The schema key, the sort field and the attribute keys
 * all use the same name, Amount, which ties each file's value to its column and to the sort.
 * Program calls it after the pages exist and before Save.
 */
using System.Text;
using GARSALIX.Components.PDF4NET;
using GARSALIX.Components.PDF4NET.Cos;
using GARSALIX.Components.PDF4NET.Portfolios;

namespace PdfExample
{
    /// <summary>
    /// Makes the document a portfolio with two attached files (one in a folder), a
    /// document-level script and XMP metadata that repeats its information.
    /// </summary>
    internal static class AttachmentExample
    {
        internal static void AddTo(PDFDocument document)
        {
            document.PDFVersion = PDFVersion.Version17;
            document.VersionExtension = new PDFVersionExtension(PDFVersion.Version17, 3);

            PDFPortfolioInformation portfolio = new PDFPortfolioInformation();
            portfolio.ViewMode = PDFPortfolioViewMode.Details;
            portfolio.Schema = new PDFPortfolioSchema();
            portfolio.Schema["FileName"] = new PDFPortfolioSchemaField();
            portfolio.Schema["FileName"].Type = PDFPortfolioSchemaFieldType.FileName;
            portfolio.Schema["FileName"].Name = "파일";
            portfolio.Schema["Amount"] = new PDFPortfolioSchemaField();
            portfolio.Schema["Amount"].Type = PDFPortfolioSchemaFieldType.Number;
            portfolio.Schema["Amount"].Name = "금액";
            portfolio.Schema["Amount"].Order = 1;
            portfolio.SortInformation = new PDFPortfolioSortInformation();
            // SortFields and Ascending are matched by position, one flag per field; false here
            // lists the larger amounts first.
            portfolio.SortInformation.SortFields = new string[] { "Amount" };
            portfolio.SortInformation.Ascending = new bool[] { false };
            portfolio.RootFolder = new PDFPortfolioFolder("Portfolio");
            PDFPortfolioFolder receipts = new PDFPortfolioFolder("영수증");
            portfolio.RootFolder.Folders.Add(receipts);
            document.PortfolioInformation = portfolio;

            PDFDocumentAttachment ledger = new PDFDocumentAttachment();
            ledger.FileName = "ledger.csv";
            ledger.Description = "Month ledger";
            ledger.Data = Encoding.UTF8.GetBytes("date,memo,amount\n2024-05-02,사무용품,12000\n");
            ledger.PortfolioAttributes = new PDFPortfolioAttributes();
            // PDFNumber holds the value as a number, matching the Number type given to the Amount
            // field.
            ledger.PortfolioAttributes["Amount"] = new PDFNumber(12000);
            document.Attachments.Add(ledger);

            PDFDocumentAttachment receipt = new PDFDocumentAttachment();
            receipt.FileName = "영수증-0502.txt";
            receipt.Data = Encoding.UTF8.GetBytes("영수증 2024-05-02 12,000원\n");
            // Setting Folder places this file in the receipts folder, which was attached under
            // RootFolder above.
            receipt.Folder = receipts;
            receipt.PortfolioAttributes = new PDFPortfolioAttributes();
            receipt.PortfolioAttributes["Amount"] = new PDFNumber(12000);
            document.Attachments.Add(receipt);
            // The startup document is one of the attachments already added to
            // document.Attachments.
            portfolio.StartupDocument = ledger;

            PDFJavaScript script = new PDFJavaScript();
            script.Name = "Greeting";
            script.Script = "console.println('GARSALIX example opened');";
            document.JavaScripts.Add(script);

            document.Metadata = new PDFXMPMetadata();
        }
    }
}
