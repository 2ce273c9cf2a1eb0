/*
 * An FTP account: its name, password, home folder path and the rights on that folder as text.
 */
namespace GALREVAN.FtpService.Entities
{
    public class FtpUser
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string Path { get; set; }
        public string Permissions { get; set; }
    }
}
