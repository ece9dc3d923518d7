// Stand-in for members of the old NetTopologySuite feature API that NetTopologySuite 2 renamed
// (AttributesTable.AddAttribute); each hands on to the served NetTopologySuite.Features package.
namespace NetTopologySuite.Features
{
    public static class FeaturesCompat
    {
        /// <summary>Adds an attribute of the given name and value (NetTopologySuite 2: Add).</summary>
        public static void AddAttribute(this IAttributesTable table, string attributeName, object value)
        {
            table.Add(attributeName, value);
        }
    }
}
