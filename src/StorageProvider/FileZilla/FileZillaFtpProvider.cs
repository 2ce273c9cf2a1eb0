/*
 * Creates, updates and removes accounts on an FTP server through its admin API, with each call
 * opening its own connection using the configured admin password. Saving builds the home folder
 * path from the base directory and the user name. It rejects names that would not land directly
 * inside that base, and creates the folder if needed. It then either resets an existing account's
 * password or adds a new account with that folder as its only shared folder. Every change is
 * written back by sending the whole modified account settings list.
 */
using GALREVAN.FtpService.Business.Config;
using Miracle.FileZilla.Api;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using GALREVAN.FtpService.Entities;
using GALREVAN.FtpService.StorageProviders;

namespace GALREVAN.FtpService.StorageProvider.FileZilla
{
    public class FileZillaFtpProvider : IFtpProvider
    {
        private readonly FileZillaSettings _fileZillaSettings;

        public FileZillaFtpProvider(FileZillaSettings fileZillaSettings)
        {
            _fileZillaSettings = fileZillaSettings;
        }
        public async Task<FtpUser> GetFtpUser(string username)
        {
            using (var fileZillaApi = new FileZillaApi())
            {
                fileZillaApi.Connect(_fileZillaSettings.AdminPassword);
                User user = fileZillaApi.GetAccountSettings().Users.FirstOrDefault(x => x.UserName == username);
                if (user == null)
                {
                    return null;
                }
                SharedFolder home = user.SharedFolders.FirstOrDefault(x => x.AccessRights.HasFlag(AccessRights.IsHome));
                return new FtpUser { Username = user.UserName, Path = home?.Directory, Permissions = home?.AccessRights.ToString() };
            }
        }

        public async Task DeleteFtpUser(string username)
        {
            using (var fileZillaApi = new FileZillaApi())
            {
                fileZillaApi.Connect(_fileZillaSettings.AdminPassword);
                fileZillaApi.GetServerState();
                var accounts = fileZillaApi.GetAccountSettings();
                // Removes every account with exactly this name, using a case-sensitive match; if
                // none matches, the unchanged settings are still written back.
                accounts.Users.RemoveAll(x => x.UserName == username);
                fileZillaApi.SetAccountSettings(accounts);
            }
        }

        public async Task<FtpUser> SaveFtpUser(FtpUser ftpUser)
        {
            // The new account's folder gets these rights, so users can read, list, create and
            // delete files and subfolders.
            AccessRights rights = AccessRights.FileRead | AccessRights.FileWrite | AccessRights.FileDelete | AccessRights.FileAppend | AccessRights.DirCreate | AccessRights.DirDelete | AccessRights.DirList | AccessRights.DirSubdirs | AccessRights.IsHome;
            // For example, base "D:\Ftp" and user "alice" give "D:\Ftp\alice".
            ftpUser.Path = _fileZillaSettings.HomeBaseDirectory + Path.DirectorySeparatorChar + ftpUser.Username;
            // Adding a separator and then trimming it makes "D:\Ftp\" and "D:\Ftp" normalize to
            // the same text as the parent of the home path.
            var baseDirectory = Path.TrimEndingDirectorySeparator(Path.GetFullPath(_fileZillaSettings.HomeBaseDirectory + Path.DirectorySeparatorChar));
            var homeDirectory = Path.GetFullPath(ftpUser.Path);
            // Names such as "..\x" or "a\b" resolve to a different parent, so they are rejected
            // before any folder or account is touched.
            if (!string.Equals(Path.GetDirectoryName(homeDirectory), baseDirectory, System.StringComparison.OrdinalIgnoreCase))
            {
                throw new System.ArgumentException("The user name does not form a folder directly inside the home base directory.", nameof(ftpUser));
            }
            if (!Directory.Exists(ftpUser.Path))
            {
                Directory.CreateDirectory(ftpUser.Path);
            }

            // Stores the combined flag names as text on the returned user.
            ftpUser.Permissions = rights.ToString();
            using (var fileZillaApi = new FileZillaApi())
            {
                fileZillaApi.Connect(_fileZillaSettings.AdminPassword);
                fileZillaApi.GetServerState();
                var accounts = fileZillaApi.GetAccountSettings();
                User user = accounts.Users.FirstOrDefault(x => x.UserName == ftpUser.Username);
                // An existing account only gets the new password, and its folders and rights stay
                // as they were.
                if (user != null)
                {
                    // Passes the connected server's protocol version along with the password.
                    user.AssignPassword(ftpUser.Password, fileZillaApi.ProtocolVersion);
                    fileZillaApi.SetAccountSettings(accounts);
                    return ftpUser;
                }


                User newUser = new User
                {
                    UserName = ftpUser.Username,
                    SharedFolders = new System.Collections.Generic.List<SharedFolder>()
                    {
                        new SharedFolder{
                            Directory=ftpUser.Path,
                            AccessRights=rights
                        }
                    }
             
                };
                newUser.AssignPassword(ftpUser.Password, fileZillaApi.ProtocolVersion);
                accounts.Users.Add(newUser);
                fileZillaApi.SetAccountSettings(accounts);
                return ftpUser;
            }
        }

        public Task<FtpUser> ChangeFtpUserPassword(FtpUser ftpUser)
        {
            throw new System.NotSupportedException();
        }
    }
}
