/*
 * A host's part, and no more: reads appsettings.json, registers the provider, and runs the commands
 * given on the command line in order: save NAME PASSWORD, get NAME, delete NAME.
 */
using System;
using System.Threading.Tasks;
using GALREVAN.FtpService.Business;
using GALREVAN.FtpService.Entities;
using GALREVAN.FtpService.StorageProviders;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Miracle.FileZilla.Api;

namespace GALREVAN.FtpService.Example
{
    public static class Program
    {
        public static async Task Main(string[] args)
        {
            var configuration = new ConfigurationBuilder().SetBasePath(AppContext.BaseDirectory).AddJsonFile("appsettings.json").Build();
            FileZillaServer.AdminPassword = configuration["FileZillaSettings:AdminPassword"];
            var provider = new ServiceCollection().RegisterFileZillaFtpProviderComponents(configuration).BuildServiceProvider().GetRequiredService<IFtpProvider>();
            // Each command consumes its own arguments by advancing i with ++i, and the loop then
            // moves to the next command. For example, with "save bob pw get bob", save reads
            // args[1] and args[2] and leaves i at 2, so get runs at i = 3. A command missing its
            // arguments throws IndexOutOfRangeException.
            for (var i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "save":
                        // C# evaluates arguments left to right, so args[i + 1] is read before
                        // either ++i runs. It names the account both when printing and in the
                        // object initializer.
                        Print(args[i + 1], await provider.SaveFtpUser(new FtpUser { Username = args[++i], Password = args[++i] }));
                        break;
                    case "get":
                        Print(args[i + 1], await provider.GetFtpUser(args[++i]));
                        break;
                    case "delete":
                        await provider.DeleteFtpUser(args[++i]);
                        // The earlier ++i leaves args[i] on the name just deleted.
                        Console.WriteLine($"{args[i]}: deleted");
                        break;
                    default:
                        // Commands before the unknown one have already run, and those after it do
                        // not.
                        throw new ArgumentException($"Unknown command: {args[i]}");
                }
            }
        }

        private static void Print(string username, FtpUser ftpUser)
        {
            // A null result means no account was found, so the requested name is printed instead.
            Console.WriteLine(ftpUser == null ? $"{username}: no account" : $"{ftpUser.Username}: {ftpUser.Path} ({ftpUser.Permissions})");
        }
    }
}
