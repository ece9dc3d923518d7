/*
 * Declares an empty serializable base type for query filters, JSON-tagged as "FilterBase".
 */
namespace VeldaVia.IO.DataBase {
    using Newtonsoft.Json;
    using System;
    using System.Runtime.CompilerServices;

    [Serializable, JsonObject("FilterBase")]
    public class QueryFilterBase {
    }
}
