/*
 * Declares DbUtilityBase, an internal class with no members.
 */
namespace DataHelpers
{
    internal class DbUtilityBase
    {
    }
}
