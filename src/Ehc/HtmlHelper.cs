using System.Collections.Generic;
using System.Text;

namespace Velnetix.Ehc.Core
{
    public delegate string HtmlProd<T>(T item);

    public delegate void EmptyDelegate();

    public static class HtmlHelper
    {
        /// <summary>
        /// Lays the items out row by row in a table of rows × cols cells, each cell holding what
        /// prod makes of its item; cells past the last item stay empty. Every &lt;tr&gt; carries the
        /// placeholder {0} and every &lt;td&gt; {1}, for the caller's string.Format; braces in the
        /// produced cells are doubled so that they come out of that Format unchanged.
        /// </summary>
        public static string FormatTable<T>(int rows, int cols, List<T> list, HtmlProd<T> prod)
        {
            StringBuilder sb = new StringBuilder();
            for (int r = 0; r < rows; r++)
            {
                sb.Append("<tr{0}>");
                for (int c = 0; c < cols; c++)
                {
                    int i = r * cols + c;
                    string cell = i < list.Count ? prod(list[i]).Replace("{", "{{").Replace("}", "}}") : "";
                    sb.Append("<td{1}>").Append(cell).Append("</td>");
                }
                sb.Append("</tr>");
            }
            return sb.ToString();
        }
    }
}
