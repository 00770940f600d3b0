// Stands in for the ConsoleTables package (ConsoleTable, Format), which is served only for
// netstandard2.1: the members the installer command line calls, printing an aligned text table.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ConsoleTables
{
    /// <summary>
    /// Layouts a table can be written in.
    /// </summary>
    public enum Format
    {
        /// <summary>
        /// Header row, a line of dashes, then the rows; columns padded to their widest cell.
        /// </summary>
        Minimal
    }

    /// <summary>
    /// A table of text cells under a row of column headers.
    /// </summary>
    public class ConsoleTable
    {
        private readonly string[] _columns;
        private readonly List<string[]> _rows = new List<string[]>();

        public ConsoleTable(params string[] columns)
        {
            _columns = columns ?? new string[0];
        }

        /// <summary>
        /// Adds a row; each value is shown through ToString (null as an empty cell).
        /// </summary>
        public ConsoleTable AddRow(params object[] values)
        {
            _rows.Add((values ?? new object[0]).Select(value => value?.ToString() ?? string.Empty).ToArray());
            return this;
        }

        /// <summary>
        /// Writes the table to the console in the given format.
        /// </summary>
        public void Write(Format format = Format.Minimal)
        {
            Console.WriteLine(ToMinimalString());
        }

        private string ToMinimalString()
        {
            var columnCount = Math.Max(_columns.Length, _rows.Count == 0 ? 0 : _rows.Max(row => row.Length));
            var widths = new int[columnCount];
            foreach (var line in new[] { _columns }.Concat(_rows))
            {
                for (var i = 0; i < line.Length; i++)
                {
                    widths[i] = Math.Max(widths[i], line[i].Length);
                }
            }

            var builder = new StringBuilder();
            var header = FormatLine(_columns, widths);
            builder.AppendLine(header);
            builder.AppendLine(new string('-', header.Length));
            foreach (var row in _rows)
            {
                builder.AppendLine(FormatLine(row, widths));
            }

            return builder.ToString();
        }

        private static string FormatLine(IReadOnlyList<string> cells, IReadOnlyList<int> widths)
        {
            var padded = widths.Select((width, i) => (i < cells.Count ? cells[i] : string.Empty).PadRight(width));
            return string.Join("  ", padded).TrimEnd();
        }
    }
}
