// Stand-in for WW.Collections.Generic of the WW.Cad library (not served): the list type the drawing model
// hands out, written from the project's calls (Add, AddRange, Count, indexers, enumeration).
using System.Collections.Generic;

namespace WW.Collections.Generic
{
    public class ActiveList<T> : List<T>
    {
    }
}
