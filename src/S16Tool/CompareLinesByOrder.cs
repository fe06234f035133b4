using System.Collections.Generic;

namespace S16Tool
{
    /// <summary>
    /// Orders lines by their display order. Lines of the same order keep the type and index order,
    /// so the unstable sort gives one layout.
    /// </summary>
    public class CompareLinesByOrder : IComparer<Line>
    {
        public int Compare(Line x, Line y)
        {
            int result = x.Order.CompareTo(y.Order);
            return (result != 0) ? result : new CompareLinesByTypeAndIndex().Compare(x, y);
        }
    }
}
