/*
 * Reads and writes matrices as delimited text, one row per line. Load accepts tab or comma
 * separators, skips blank lines after the first, and rejects any row whose width differs from the
 * first line's. Save writes tab-separated values with no separator after the last column.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Text;

namespace VeldaVia.Coord
{
    internal static class MatrixIO
    {
        internal static Matrix Load(string filePath, Encoding encoding)
        {
            using (StreamReader sr = new StreamReader(filePath, encoding))
            {
                // The first line fixes the column count for every later row.
                string[] dataColumns = sr.ReadLine().Split('\t', ',');

                int columnCount = dataColumns.Length;

                // double.Parse throws a FormatException on any non-numeric field.
                List<double> data = new List<double>(dataColumns.Select(double.Parse));

                int rowCount = 1;

                while (sr.Peek() > -1)
                {
                    string line = sr.ReadLine();

                    if (String.IsNullOrWhiteSpace(line)) continue;

                    dataColumns = line.Split('\t', ',');

                    if (dataColumns.Length != columnCount) throw new Exception(Strings.MatrixOperationDimensionsCmp);

                    data.AddRange(dataColumns.Select(double.Parse));

                    rowCount++;
                }

                // Values are gathered row by row, so two lines of three values give six values for
                // a 2x3 matrix.
                return (Matrix)Utility.IEnumerableToMatrix(rowCount, columnCount, data);
            }
        }

        internal static void Save(double[,] mat, string filePath)
        {
            using (StreamWriter sw = new StreamWriter(filePath))
            {
                int maxRowId = Utility.RowCount(mat);
                // The last column is written apart from the loop so each line ends without a
                // trailing tab.
                int maxColId = Utility.ColumnCount(mat) - 1;
                for (int i = 0; i < maxRowId; i++)
                {
                    for (int j = 0; j < maxColId; j++)
                    {
                        sw.Write(mat[i, j]);
                        sw.Write('\t');
                    }
                    sw.WriteLine(mat[i, maxColId]);
                }
            }
        }
    }
}
