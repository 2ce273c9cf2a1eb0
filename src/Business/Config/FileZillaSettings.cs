/*
 * Holds the admin password and base directories read from configuration.
 */
namespace GALREVAN.FtpService.Business.Config
{
    public class FileZillaSettings
    {
        public string AdminPassword { get; set; }
        public string HomeBaseDirectory { get; set; }
        public string SharedBasedDirectory { get; set; }
    }
}
