/*
 * Reads, saves and removes the accounts of an FTP server.
 */
using System.Threading.Tasks;
using GALREVAN.FtpService.Entities;

namespace GALREVAN.FtpService.StorageProviders
{
    public interface IFtpProvider
    {
        Task<FtpUser> GetFtpUser(string username);
        Task DeleteFtpUser(string username);
        Task<FtpUser> SaveFtpUser(FtpUser ftpUser);
        Task<FtpUser> ChangeFtpUserPassword(FtpUser ftpUser);
    }
}
