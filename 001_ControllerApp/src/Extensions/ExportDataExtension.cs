/*
 * Exports a list of objects as CSV text or as an .xlsx file, using the public properties of T, in
 * the order GetProperties returns them, as columns. Both exporters write a header row of property
 * names, then one row per item. Each value is read by name from the item's runtime type, and
 * carriage returns and line feeds are flattened to spaces. GetCsv returns the text in memory,
 * while GenerateXls writes a one-sheet workbook to the given path and builds every cell as a
 * string cell through ConstructCell.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace ControllerApp.Extensions
{
    public static class ExportDataExtension
    {
        /// <summary>
        /// Example: a T with properties Name and City and one item ("A", "X,Y") produces the line
        /// Name,City followed by the line A,"X,Y", each ended by AppendLine.
        /// </summary>
        public static string GetCsv<T>(this IList<T> list)
        {
            var result = new StringBuilder();
            PropertyInfo[] properties = typeof(T).GetProperties();
            for (int i = 0; i < properties.Length; i++)
            {
                result.Append(properties[i].Name);
                if (i < properties.Length - 1)
                {
                    result.Append(",");
                }
            }

            result.AppendLine();

            for (int i = 0; i < list.Count; i++)
            {
                var item = list[i];
                for (int j = 0; j < properties.Length; j++)
                {
                    // A null item makes GetType throw NullReferenceException, and a null property
                    // value leaves value null.
                    string value = item.GetType().GetProperty(properties[j].Name)?.GetValue(item, null)?.ToString();

                    // Null or empty values write nothing, but the separator below is still added,
                    // so every row keeps the same field count.
                    if (!string.IsNullOrEmpty(value))
                    {
                        // A value containing a comma is wrapped in quotes so it stays one field.
                        // Quotes already inside the value are doubled.
                        if (value.Contains(","))
                        {
                            value = "\"" + value.Replace("\"", "\"\"") + "\"";
                        }

                        // Flattening runs after quoting, so a quoted value loses its line breaks
                        // too; a CRLF pair becomes two spaces.
                        if (value.Contains("\r"))
                        {
                            value = value.Replace("\r", " ");
                        }
                        if (value.Contains("\n"))
                        {
                            value = value.Replace("\n", " ");
                        }

                        result.Append(value);
                    }

                    if (j < properties.Length - 1)
                    {
                        result.Append(",");
                    }
                }

                result.AppendLine();
            }

            return result.ToString();
        }

        public static string GenerateXls<T>(this IList<T> list, string filePath, string sheetName = "Sheet1")
        {
            // Set before SpreadsheetDocument.Create so that it is in effect while the package and
            // its part URIs are built. It is a process-wide Mono runtime setting for URI parsing.
            Environment.SetEnvironmentVariable("MONO_URI_DOTNETRELATIVEORABSOLUTE", "true");
            using (SpreadsheetDocument xl = SpreadsheetDocument.Create(filePath, SpreadsheetDocumentType.Workbook))
            {
                var wbPart = xl.AddWorkbookPart();
                wbPart.Workbook = new Workbook();
                var wsPart = wbPart.AddNewPart<WorksheetPart>();
                SheetData sheetData = new SheetData();
                wsPart.Worksheet = new Worksheet(sheetData);

                // The Sheet's Id is the relationship id of the worksheet part, which links that
                // part into the workbook as its only sheet.
                var sheets = wbPart.Workbook.AppendChild(new Sheets());
                var sheet = new Sheet()
                {

                    Id = wbPart.GetIdOfPart(wsPart),
                    SheetId = 1,
                    Name = sheetName
                };
                sheets.Append(sheet);

                // Rows and cells carry no explicit indices or references, so their positions come
                // from the order in which they are appended, with the header as row 1.
                Row headerRow = sheetData.AppendChild(new Row());
                PropertyInfo[] properties = typeof(T).GetProperties();
                for (var i = 0; i < properties.Length; i++)
                {
                    headerRow.Append(ConstructCell(properties[i].Name, CellValues.String));
                }

                foreach (var item in list)
                {
                    Row tableRow = sheetData.AppendChild(new Row());

                    foreach (var prop in properties)
                    {
                        // Unlike GetCsv, a null or empty value is written as the text not-set, so
                        // no cell is left blank.
                        string value = item.GetType().GetProperty(prop.Name)?.GetValue(item, null)?.ToString() ?? string.Empty;

                        if (!string.IsNullOrEmpty(value))
                        {
                            // Applies the same line-break flattening as GetCsv. Commas need no
                            // quoting because each value already sits in its own cell.
                            if (value.Contains("\r"))
                            {
                                value = value.Replace("\r", " ");
                            }
                            if (value.Contains("\n"))
                            {
                                value = value.Replace("\n", " ");
                            }

                        }
                        else
                        {
                            value = "not-set";
                        }
                        Cell dataCell = ConstructCell(value, CellValues.String);
                        tableRow.Append(dataCell);
                    }

                }

                wbPart.Workbook.Save();
                xl.Close();
            }

            return filePath;
        }

        /// <summary>
        /// With CellValues.String the text sits in the cell itself rather than in a shared string
        /// table, so numbers and dates arrive in the sheet as text.
        /// </summary>
        private static Cell ConstructCell(string value, CellValues dataType)
        {
            return new Cell()
            {
                CellValue = new CellValue(value),
                DataType = new EnumValue<CellValues>(dataType)
            };
        }
    }
}
