/*
 * Stand-in for the Miracle.FileZilla.Api client package, which NuGet does not serve here: the members the
 * provider calls, and a plain in-memory stand-in for the FileZilla server behind it, one per process.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace Miracle.FileZilla.Api
{
    [Flags]
    public enum AccessRights
    {
        FileRead = 1,
        FileWrite = 2,
        FileDelete = 4,
        FileAppend = 8,
        DirCreate = 16,
        DirDelete = 32,
        DirList = 64,
        DirSubdirs = 128,
        IsHome = 256
    }

    public enum ServerState
    {
        Online
    }

    public class SharedFolder
    {
        public string Directory { get; set; }
        public AccessRights AccessRights { get; set; }
    }

    public class User
    {
        public string UserName { get; set; }
        public string PasswordHash { get; set; }
        public List<SharedFolder> SharedFolders { get; set; } = new List<SharedFolder>();

        // The stand-in server has one protocol version, so the hash does not depend on it.
        public void AssignPassword(string password, int protocolVersion)
        {
            PasswordHash = Convert.ToHexString(SHA512.HashData(Encoding.UTF8.GetBytes(password)));
        }
    }

    public class AccountSettings
    {
        public List<User> Users { get; set; } = new List<User>();
    }

    public static class FileZillaServer
    {
        public static string AdminPassword { get; set; }
        // The account settings last sent, as text, so each reader gets a copy of its own.
        internal static string Accounts = JsonSerializer.Serialize(new AccountSettings());
    }

    public class FileZillaApi : IDisposable
    {
        public int ProtocolVersion { get; } = 1;

        public void Connect(string password)
        {
            if (password != FileZillaServer.AdminPassword)
            {
                throw new UnauthorizedAccessException("The FileZilla server refused the admin password.");
            }
        }

        public ServerState GetServerState()
        {
            return ServerState.Online;
        }

        public AccountSettings GetAccountSettings()
        {
            return JsonSerializer.Deserialize<AccountSettings>(FileZillaServer.Accounts);
        }

        public void SetAccountSettings(AccountSettings accountSettings)
        {
            FileZillaServer.Accounts = JsonSerializer.Serialize(accountSettings);
        }

        public void Dispose()
        {
        }
    }
}
