using System.Collections.Generic;

namespace S16Tool
{
    /// <summary>
    /// Orders lines by their descriptor type id, then by their index: the order of the values in
    /// the parameter file.
    /// </summary>
    public class CompareLinesByTypeAndIndex : IComparer<Line>
    {
        public int Compare(Line x, Line y)
        {
            int result = x.TypeId.CompareTo(y.TypeId);
            return (result != 0) ? result : x.Index.CompareTo(y.Index);
        }
    }
}
