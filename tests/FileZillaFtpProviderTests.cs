/*
 * Tests of the provider as a host gets it, through RegisterFileZillaFtpProviderComponents, against the
 * stand-in server of stubs/.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using GALREVAN.FtpService.Business;
using GALREVAN.FtpService.Entities;
using GALREVAN.FtpService.StorageProviders;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Miracle.FileZilla.Api;
using Xunit;

namespace GALREVAN.FtpService.Tests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own temporary root. The
    /// accounts, however, live in the static FileZillaServer.Accounts and are shared by every test
    /// in the process. That is why each test uses user names no other test uses.
    /// </summary>
    public class FileZillaFtpProviderTests : IDisposable
    {
        private readonly string _root = Directory.CreateTempSubdirectory().FullName;
        /// <summary>
        /// This path is passed as FileZillaSettings:HomeBaseDirectory, so any folder a save creates
        /// lands under _root.
        /// </summary>
        private string HomeBase => Path.Combine(_root, "home");

        public FileZillaFtpProviderTests()
        {
            // Connect accepts only a password equal to this static property, so it must be set
            // before a provider is used.
            FileZillaServer.AdminPassword = "admin";
        }

        public void Dispose()
        {
            // The recursive delete also removes the home folders that saves created.
            Directory.Delete(_root, true);
        }

        /// <summary>
        /// A non-default adminPassword configures the provider with a password the server refuses.
        /// </summary>
        private IServiceProvider Register(string adminPassword = "admin")
        {
            var configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
            {
                ["FileZillaSettings:AdminPassword"] = adminPassword,
                ["FileZillaSettings:HomeBaseDirectory"] = HomeBase
            }).Build();
            return new ServiceCollection().RegisterFileZillaFtpProviderComponents(configuration).BuildServiceProvider();
        }

        /// <summary>
        /// Reads the server's accounts directly, bypassing the provider. GetAccountSettings
        /// deserializes a fresh copy on each call, so a list already returned keeps its values
        /// after later saves.
        /// </summary>
        private static List<User> Accounts()
        {
            using (var api = new FileZillaApi())
            {
                api.Connect("admin");
                return api.GetAccountSettings().Users;
            }
        }

        [Fact]
        public async Task Register_ReachesTheServerWithTheConfiguredPassword()
        {
            var services = Register();
            Assert.Null(await services.GetRequiredService<IFtpProvider>().GetFtpUser("unknown"));
            Assert.NotNull(services.GetService<IMemoryCache>());
            // "other" differs from "admin", so Connect throws, and the exception reaches the
            // caller through the provider call.
            await Assert.ThrowsAsync<UnauthorizedAccessException>(() => Register("other").GetRequiredService<IFtpProvider>().GetFtpUser("unknown"));
        }

        [Fact]
        public async Task Save_AddsOrResetsTheAccount_AndRejectsNamesLeavingTheBase()
        {
            var provider = Register().GetRequiredService<IFtpProvider>();
            var saved = await provider.SaveFtpUser(new FtpUser { Username = "save-user", Password = "one" });
            var account = Assert.Single(Accounts(), x => x.UserName == "save-user");
            var folder = Assert.Single(account.SharedFolders);
            // Permissions holds AccessRights.ToString(), the flag names of the folder's rights in
            // text form.
            Assert.Equal((saved.Path, saved.Permissions), (folder.Directory, folder.AccessRights.ToString()));
            Assert.True(folder.AccessRights.HasFlag(AccessRights.FileRead | AccessRights.IsHome));

            await provider.SaveFtpUser(new FtpUser { Username = "save-user", Password = "two" });
            var reset = Assert.Single(Accounts(), x => x.UserName == "save-user");
            Assert.NotEqual(account.PasswordHash, reset.PasswordHash);
            // Saving an existing name changes only the password hash; the shared folders compare
            // equal, strictly.
            Assert.Equivalent(account.SharedFolders, reset.SharedFolders, strict: true);

            // Each of these names would place a home folder outside the base or nested below it.
            foreach (var name in new[] { "../x", "a/b" })
            {
                await Assert.ThrowsAsync<ArgumentException>(() => provider.SaveFtpUser(new FtpUser { Username = name, Password = "pw" }));
                Assert.DoesNotContain(Accounts(), x => x.UserName == name);
            }
            // Only the base folder and the one valid user's folder exist, so the rejected names
            // created no folders.
            Assert.Equal(new[] { HomeBase }, Directory.GetDirectories(_root));
            Assert.Equal(new[] { Path.Combine(HomeBase, "save-user") }, Directory.GetDirectories(HomeBase));
        }

        [Fact]
        public async Task Get_ReturnsTheSavedAccount()
        {
            var provider = Register().GetRequiredService<IFtpProvider>();
            var saved = await provider.SaveFtpUser(new FtpUser { Username = "get-user", Password = "pw" });
            var found = await provider.GetFtpUser("get-user");
            Assert.Equal(("get-user", saved.Path, saved.Permissions), (found.Username, found.Path, found.Permissions));
        }

        [Fact]
        public async Task Delete_RemovesOnlyThatAccount()
        {
            var provider = Register().GetRequiredService<IFtpProvider>();
            await provider.SaveFtpUser(new FtpUser { Username = "delete-user", Password = "pw" });
            await provider.SaveFtpUser(new FtpUser { Username = "delete-other", Password = "pw" });
            await provider.DeleteFtpUser("delete-user");
            // Deleting a name that has no account completes without throwing.
            await provider.DeleteFtpUser("delete-unknown");
            var names = Accounts().Select(x => x.UserName);
            Assert.DoesNotContain("delete-user", names);
            Assert.Contains("delete-other", names);
        }
    }
}
