/*
 * Holds an FTP host with the user name and password to log in.
 */
namespace VeldaVia.Client.Common
{
    public class FtpServerInfo
    {
        // Properties
        public string Host { get; set; }

        public string Password { get; set; }

        public string UserName { get; set; }
    }
}
