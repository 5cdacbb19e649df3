// Joins the storage classes as the calling back end does, then stores, previews and downloads the
// given files for one application.
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

using GALREVAN.FileManagementService.Business;
using GALREVAN.FileManagementService.Business.StorageProviders;
using GALREVAN.FileManagementService.Entities;
using GALREVAN.FileManagementService.StorageProviders.Business;
using GALREVAN.Framework.ApiUtils.Authentication;

using IStorageProviderResolver = GALREVAN.FileManagementService.Business.StorageProviders.IStorageProviderResolver;

using SkiaSharp;

// Wires up storage the same way the tests do, with settings read from appsettings.json next to the
// built program. It then resolves the storage provider for the application named by the first
// argument and prints that application's settings. Each further argument is a file path that is
// stored, given a preview if it decodes as an image, and then read back. Both providers are
// registered under IStorageProvider, so the application's configuration decides which one runs.
if (args.Length < 2)
{
    Console.Error.WriteLine("usage: dotnet run --project example -- <applicationId> <file>...");
    return 1;
}

var configuration = new ConfigurationBuilder()
    .AddJsonFile(Path.Combine(AppContext.BaseDirectory, "appsettings.json"))
    .Build();

var services = new ServiceCollection();
services.AddSingleton<IConfiguration>(configuration);
services.AddSingleton(configuration.GetSection("FileSettings").Get<FileSettings>());
services.AddSingleton<IStorageProvider, FileStorageProvider>();
services.AddSingleton<IStorageProvider, FakeStorageProvider>();
services.AddSingleton<IConfigurationResolver, ConfigurationResolver>();
services.AddSingleton<IStorageProviderResolver, StorageProviderResolver>();
var serviceProvider = services.BuildServiceProvider();

var applicationId = args[0];
var configurationResolver = serviceProvider.GetRequiredService<IConfigurationResolver>();
var provider = await serviceProvider.GetRequiredService<IStorageProviderResolver>().GetStorageProvider(applicationId);
Console.WriteLine($"provider: {provider.GetType().Name}");
// The empty collection after ?? lets an application with no supported types print an empty list,
// since string.Join would throw on null.
Console.WriteLine($"supported types: {string.Join(" ", await configurationResolver.GetSupportTypes(applicationId) ?? [])}");
Console.WriteLine($"max length: {await configurationResolver.GetMaxFileLength(applicationId)}");
Console.WriteLine($"download url: {await configurationResolver.GetDownloadUrl(applicationId)}");
Console.WriteLine($"permission validator: {await configurationResolver.GetPermissionValidator(applicationId)}");

foreach (var file in args.Skip(1))
{
    var fileEntity = new FileEntity { ApplicationId = applicationId, Name = Path.GetFileName(file) };
    using (var stream = new MemoryStream(await File.ReadAllBytesAsync(file)))
    {
        // The returned location becomes FileUrl, and the provider may also fill FileMetadataObject
        // on the same entity. The memory stream is released once storing ends.
        fileEntity.FileUrl = await provider.StoreContentAsync(fileEntity, stream, new RequestUser());
    }

    Console.WriteLine($"{file}: stored as {fileEntity.FileUrl}, address {fileEntity.FileMetadataObject?.AbsoluteUri}");
    try
    {
        // SKBitmap.Decode gives null for files that are not images, so those files skip the
        // preview.
        using (var bitmap = SKBitmap.Decode(file))
        {
            if (bitmap != null)
            {
                Console.WriteLine($"  preview: {await provider.StorePreviewImageAsync(bitmap, fileEntity, new RequestUser())}");
            }
        }

        // The cast expects the provider to answer with a FileContentResult. A provider that
        // refuses reads, as the tests expect of FakeStorageProvider, throws NotSupportedException
        // into the catch below and skips the download line.
        var download = (FileContentResult)await provider.GetFileContentAsync(fileEntity);
        Console.WriteLine($"  download: {download.FileDownloadName}, {download.ContentType}, {download.FileContents.Length} bytes");
    }
    catch (NotSupportedException)
    {
        Console.WriteLine($"  {provider.GetType().Name} does not read files back");
    }
}

return 0;
