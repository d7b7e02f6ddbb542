/*
 * Declares an interface requiring a read-write List<T> property named children, for types that
 * hold child items.
 */
using System.Collections.Generic;

namespace Helper
{
    public interface IChildren<T>
    {
        List<T> children { get; set; }
    }
}
