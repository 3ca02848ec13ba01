// Stand-in for Microsoft Excel and its interop assembly, which cannot run here. It holds only the
// members that ExcelClient calls and reads the workbook itself through ExcelDataReader.
using System.Collections.Generic;
using System.IO;
using ExcelDataReader;

namespace Microsoft.Office.Interop.Excel
{
    public class Application
    {
        public bool Visible { get; set; }
        public Workbooks Workbooks { get; } = new Workbooks();
        public void Quit() { }
    }

    public class Workbooks
    {
        /// <summary>Reads the whole file; its first sheet becomes the active sheet.</summary>
        public Workbook Open(string Filename, params object[] optional)
        {
            using (var stream = File.OpenRead(Filename))
            using (var reader = ExcelReaderFactory.CreateReader(stream))
            {
                var rows = new List<object[]>();
                while (reader.Read())
                {
                    var row = new object[reader.FieldCount];
                    for (int i = 0; i < row.Length; i++)
                        row[i] = reader.GetValue(i);
                    rows.Add(row);
                }
                return new Workbook { ActiveSheet = new Worksheet(rows) };
            }
        }
    }

    public class Workbook
    {
        public object ActiveSheet { get; internal set; }
        public void Close(object SaveChanges, object Filename, object RouteWorkbook) { }
    }

    public class Sheets { }

    public class Worksheet
    {
        private readonly List<object[]> rows;

        internal Worksheet(List<object[]> rows)
        {
            this.rows = rows;
        }

        /// <summary>The cell at an A1-style address such as "E12".</summary>
        public Range get_Range(object Cell1, object Cell2)
        {
            string address = ((string)Cell1).ToUpperInvariant();
            int letters = 0, column = 0;
            while (char.IsLetter(address[letters]))
                column = column * 26 + address[letters++] - 'A' + 1;
            int row = int.Parse(address.Substring(letters));
            bool inSheet = row <= rows.Count && column <= rows[row - 1].Length;
            return new Range { Value2 = inSheet ? rows[row - 1][column - 1] : null };
        }
    }

    public class Range
    {
        /// <summary>null for an empty cell, text as string, numbers as double.</summary>
        public object Value2 { get; internal set; }
    }
}
