/*
 * Token string looked up once through Res.Str with key "TestConnection".
 */
using Telerik.Windows.Controls;

namespace VeldaVia.Client.Common
{
    class MessengerToken
    {
        public static readonly string TestConnection = Res.Str(nameof(TestConnection));//测试连接
    }
}
