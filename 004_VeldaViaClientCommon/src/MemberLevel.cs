/*
 * Plain record of a member level with a number, a name, coin bounds, a count and a pay flag;
 * nothing checks that ConvertCoinMin does not exceed ConvertCoinMax.
 */
using VeldaVia.Client.Common;
using SimpleMvvmToolkit;
using Telerik.Windows.Controls;

namespace VeldaVia.Client.Common
{
    public class MemberLevel
    {
        public int ID { get; set; }
        public int LevelNum { get; set; }
        public string LevelName { get; set; }
        public int ConvertCoinMin { get; set; }
        public int ConvertCoinMax { get; set; }
        public int FeatureCount { get; set; }
        public bool IsPay { get; set; }
    }
}
