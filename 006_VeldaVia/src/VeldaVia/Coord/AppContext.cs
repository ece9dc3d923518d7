/*
 * Declares an empty class whose only member is a constructor that does nothing.
 */
using System;
using System.Runtime.CompilerServices;

namespace VeldaVia.Coord
{
    class AppContext
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AppContext()
        {
        }
    }
}
