/*
 * Converts Word, Excel and PowerPoint files to fixed formats by automating the installed Office
 * applications through COM interop. Each static method follows the same sequence: start a fresh
 * application instance, open the source file, export or save it to the target path in the
 * caller-chosen format, then in finally close the document, quit the application, drop the
 * references and force garbage collection so the COM wrappers are released and the Office process
 * can exit. No state is shared between calls. Each returns true when the export step completes and
 * false when an exception was caught during it.
 */
using System;

namespace WELDEDEX.TeacherSpace.CommonUI
{
    public class OfficeConverter
    {
        /// <summary>
        /// word转换
        /// </summary>
        /// <param name="sourcePath"></param>
        /// <param name="targetPath"></param>
        /// <param name="exportFormat"></param>
        /// <returns></returns>
        public static bool WordConvertPDF(string sourcePath, string targetPath, Microsoft.Office.Interop.Word.WdExportFormat exportFormat)
        {
            bool result = false;
            // Missing.Value stands for every optional COM parameter left at Office's default.
            object missing = System.Reflection.Missing.Value;
            Microsoft.Office.Interop.Word.ApplicationClass wordApplication = null;
            Microsoft.Office.Interop.Word.Document wordDocument = null;
            try
            {
                wordApplication = new Microsoft.Office.Interop.Word.ApplicationClass();
                object paramSourceDocPath = sourcePath;
                string paramExportFilePath = targetPath;
                Microsoft.Office.Interop.Word.WdExportFormat paramExportFormat = exportFormat;
                bool paramOpenAfterExport = false;
                Microsoft.Office.Interop.Word.WdExportOptimizeFor paramExportOptimizeFor =
                Microsoft.Office.Interop.Word.WdExportOptimizeFor.wdExportOptimizeForPrint;
                Microsoft.Office.Interop.Word.WdExportRange paramExportRange =
                Microsoft.Office.Interop.Word.WdExportRange.wdExportAllDocument;
                // These page bounds are ignored because the range is wdExportAllDocument; they
                // only matter for a page-range export.
                int paramStartPage = 0;
                int paramEndPage = 0;
                Microsoft.Office.Interop.Word.WdExportItem paramExportItem =
                Microsoft.Office.Interop.Word.WdExportItem.wdExportDocumentContent;
                bool paramIncludeDocProps = true;
                bool paramKeepIRM = true;
                Microsoft.Office.Interop.Word.WdExportCreateBookmarks paramCreateBookmarks =
                Microsoft.Office.Interop.Word.WdExportCreateBookmarks.wdExportCreateWordBookmarks;
                bool paramDocStructureTags = true;
                bool paramBitmapMissingFonts = true;
                // False means the PDF is not written as PDF/A (ISO 19005-1).
                bool paramUseISO19005_1 = false;
                // Only the file name is supplied; the remaining fifteen optional parameters of
                // Documents.Open are passed as Missing.
                wordDocument = wordApplication.Documents.Open(
                ref paramSourceDocPath,
                ref missing, ref missing, ref missing, ref missing,
                ref missing, ref missing, ref missing, ref missing,
                ref missing, ref missing, ref missing, ref missing,
                ref missing, ref missing, ref missing);
                if (wordDocument != null)
                    wordDocument.ExportAsFixedFormat(paramExportFilePath,
                    paramExportFormat, paramOpenAfterExport,
                    paramExportOptimizeFor, paramExportRange, paramStartPage,
                    paramEndPage, paramExportItem, paramIncludeDocProps,
                    paramKeepIRM, paramCreateBookmarks, paramDocStructureTags,
                    paramBitmapMissingFonts, paramUseISO19005_1,
                    ref missing);
                result = true;
            }
            catch (Exception)
            {
            }
            finally
            {
                // Cleanup has its own try, so a failure while closing or quitting still reaches
                // GC.Collect and the return of result.
                try
                {
                    if (wordDocument != null)
                    {
                        wordDocument.Close(ref missing, ref missing, ref missing);
                        wordDocument = null;
                    }
                    // The cast below selects the Quit method of the _Application interface; on
                    // ApplicationClass the name Quit is also an event, so a direct call would be
                    // ambiguous.
                    if (wordApplication != null)
                    {
                        ((Microsoft.Office.Interop.Word._Application)wordApplication).Quit(ref missing, ref missing, ref missing);
                        wordApplication = null;
                    }
                }
                catch (Exception)
                {
                }
                GC.Collect();
            }
            return result;
        }


        public static bool ExcelConvertPDF(string sourcePath, string targetPath,
            Microsoft.Office.Interop.Excel.XlFixedFormatType targetType)
        {
            bool result;
            object missing = System.Reflection.Missing.Value;
            Microsoft.Office.Interop.Excel.ApplicationClass excelApplication = null;
            Microsoft.Office.Interop.Excel.Workbook excelsheet = null;
            try
            {
                // Create new instance of Excel
                excelApplication = new Microsoft.Office.Interop.Excel.ApplicationClass();

                // Open the workbook that needs to be exported
                object paramExportFilePath = targetPath;

                // Only the file name is passed, so the workbook opens with Excel's default
                // options; the export that follows uses standard quality, includes document
                // properties, respects print areas (IgnorePrintAreas false) and leaves page bounds
                // and open-after-publish at their defaults.
                excelsheet = excelApplication.Workbooks.Open(sourcePath);

                // Call Excel's native export function (valid in Office 2007 and Office 2010, AFAIK)
                excelsheet.ExportAsFixedFormat(targetType,
                        paramExportFilePath, Microsoft.Office.Interop.Excel.XlFixedFormatQuality.xlQualityStandard,
                        true, false, missing, missing, missing, missing);
                result = true;
            }
            catch
            {
                result = false;
            }
            finally
            {
                // These calls are not wrapped in a try, so an exception from Close or Quit leaves
                // the method instead of returning result. Close(false) discards changes, so the
                // source workbook is not saved.
                if (excelsheet != null)
                {
                    // Close the workbook
                    excelsheet.Close(false, missing, missing);
                    excelsheet = null;
                }
                if (excelApplication != null)
                {
                    // tell the Excel application to exit
                    excelApplication.Quit();
                    excelApplication = null;
                }
                // The first collection queues finalizers of unreachable COM wrappers; waiting lets
                // them run and release their objects, and the repeated pair collects anything
                // those finalizers freed.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            return result;
        }


        /// <summary>
        /// 转换PDF
        /// </summary>
        /// <param name="sourcePath">源路径</param>
        /// <param name="targetPath">目标路径</param>
        /// <returns></returns>
        public static bool PPTConvertPDF(string sourcePath, string targetPath,
            Microsoft.Office.Interop.PowerPoint.PpSaveAsFileType targetFileType)
        {
            System.Reflection.Missing miss = System.Reflection.Missing.Value;
            bool result;
            Microsoft.Office.Interop.PowerPoint.ApplicationClass pptApplication = null;
            Microsoft.Office.Interop.PowerPoint.Presentation pptPresentation = null;
            try
            {
                pptApplication = new
                Microsoft.Office.Interop.PowerPoint.ApplicationClass();
                // Opens the presentation read-only (msoTrue), keeps its file name (Untitled
                // msoFalse) and shows no window (WithWindow msoFalse), so nothing appears on
                // screen during conversion.
                pptPresentation = pptApplication.Presentations.Open(
                sourcePath, Microsoft.Office.Core.MsoTriState.msoTrue,
                Microsoft.Office.Core.MsoTriState.msoFalse,
                Microsoft.Office.Core.MsoTriState.msoFalse);

                // targetFileType chooses the output format, for example ppSaveAsPDF; msoTrue
                // embeds TrueType fonts in the saved file.
                pptPresentation.SaveAs(targetPath,
                targetFileType,
                Microsoft.Office.Core.MsoTriState.msoTrue);
                result = true;
            }
            catch
            {
                result = false;
            }
            finally
            {
                // Same release order as the other converters: presentation first, then the
                // application, then the double collection.
                if (pptPresentation != null)
                {
                    pptPresentation.Close();
                    pptPresentation = null;
                }
                if (pptApplication != null)
                {
                    pptApplication.Quit();
                    pptApplication = null;
                }
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            return result;
        }
    }
}
