/*
 * Reads the first worksheet of an Excel workbook into a list of T objects, opened read-only from
 * either a file path or a stream. The first row is a header, and each header cell whose text
 * exactly equals a public property name of T binds that column to the property. Each later row
 * with cells becomes a new T whose bound properties receive the cell text. Empty and "not-set"
 * values become null. Cell text is resolved through the shared string table where needed, and
 * columns are located by cell reference or, failing that, by list position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using System.IO;

namespace ControllerApp.Extensions
{
    public static class ImportDataExtension
    {
        public static IList<T> ParseXls<T>(this string filePath)  where T : class, new()
        {
            Environment.SetEnvironmentVariable("MONO_URI_DOTNETRELATIVEORABSOLUTE", "true");
            using (var doc = SpreadsheetDocument.Open(filePath, false))
            {
                return ParseXlsInternal<T>(doc);
            }
        }

        public static IList<T> ParseXls<T>(this Stream data)  where T : class, new()
        {
            Environment.SetEnvironmentVariable("MONO_URI_DOTNETRELATIVEORABSOLUTE", "true");
            using (var doc = SpreadsheetDocument.Open(data, false))
            {
                return ParseXlsInternal<T>(doc);
            }
        }


        private static IList<T> ParseXlsInternal<T>(SpreadsheetDocument spreadsheetDocument) where T : class, new()
        {
            // Despite its name this holds the rows of the first SheetData in the first
            // WorksheetPart returned by GetPartsOfType, and it is null if any link in the chain is
            // missing.
            var sheets = spreadsheetDocument.WorkbookPart?.GetPartsOfType<WorksheetPart>()?.FirstOrDefault()?.Worksheet?.OfType<SheetData>()?.FirstOrDefault()?.OfType<Row>().ToList();

            // A missing workbook or a sheet without rows gives null rather than an empty list, so
            // callers must check for null.
            if (sheets == null || !sheets.Any())
            {
                return null;
            }

            var firstRow = sheets.First();

            var headerMapping = new Dictionary<int, string>();

            var propertyInfos = typeof(T).GetProperties();

            // Header cells are matched by their column letter, or by their position in the row's
            // cell list when a cell carries no reference.
            var headerCells = firstRow.ChildElements.OfType<Cell>().ToList();

            for (var i = 0; i < headerCells.Count; i++)
            {
                // Names are compared case-sensitively against the trimmed header text, and header
                // cells that match no property are ignored.
                if (propertyInfos.Any(c => c.Name == ReadExcelCell( headerCells[i], spreadsheetDocument.WorkbookPart)))
                {
                    // Keys are zero-based column indexes, so header "Name" in cell B1 maps index 1
                    // to the Name property.
                    headerMapping[GetColumnIndex(headerCells[i], i)] = propertyInfos.First(d => d.Name == ReadExcelCell(headerCells[i], spreadsheetDocument.WorkbookPart)).Name;
                }
            }

            var result = new List<T>();

            var dataRows = sheets.Skip(1).ToList();

            foreach (var row in dataRows)
            {
                // get rows cells
                var rowCells = row.ChildElements.OfType<Cell>().ToList();

                // Rows with no cells are skipped, but a row whose cells hit no mapped column still
                // adds a T with default values.
                if (rowCells.Any())
                {
                    var item = new T();

                    for (var i = 0; i < rowCells.Count; i++)
                    {
                        var val = string.IsNullOrEmpty(ReadExcelCell(rowCells[i], spreadsheetDocument.WorkbookPart)) ? null : ReadExcelCell(rowCells[i], spreadsheetDocument.WorkbookPart);

                        if (val != null && val.Equals("not-set", StringComparison.OrdinalIgnoreCase))
                        {
                            val = null;
                        }

                        if (headerMapping.TryGetValue(GetColumnIndex(rowCells[i], i), out var propertyName))
                        {
                            // Values are assigned as strings, so every mapped property must accept
                            // a string or SetValue throws.
                            item.GetType().GetProperty(propertyName)?.SetValue(item, val);
                        }
                    }

                    result.Add(item);
                }
            }
            return result;
        }

        /// <summary>
        /// Converts the letters of a reference such as "AB12" to a zero-based column index, using
        /// the given position when no reference or no leading letters exist.
        /// </summary>
        private static int GetColumnIndex(Cell cell, int fallback)
        {
            var reference = cell.CellReference?.Value;
            if (string.IsNullOrEmpty(reference))
            {
                return fallback;
            }

            var index = 0;
            foreach (var ch in reference)
            {
                if (!char.IsLetter(ch))
                {
                    break;
                }

                // Base-26 accumulation: "AB" gives 1, then 1*26+2 = 28, so the method returns 27;
                // "C3" gives 3 and returns 2.
                index = index * 26 + (char.ToUpperInvariant(ch) - 'A' + 1);
            }

            return index == 0 ? fallback : index - 1;
        }

        private static string ReadExcelCell(Cell cell, WorkbookPart workbookPart)
        {
            // ReSharper disable once PossibleNullReferenceException
            var cellValue = cell.CellValue;

            var text = cellValue == null ? cell.InnerText : cellValue.Text;

            // For shared-string cells the stored value is an index into the workbook's shared
            // string table, and the text there replaces the raw number.
            if (cell.DataType?.Value == CellValues.SharedString)
            {
                text = workbookPart.SharedStringTablePart.SharedStringTable.Elements<SharedStringItem>().ElementAt((Convert.ToInt32(cell.CellValue.Text))).InnerText;
            }

            // Never returns null, which lets callers treat an empty result as a missing value.
            return (text ?? string.Empty).Trim();
        }
    }
}
