/*
 * Exercises the storage library end to end against a fresh temporary folder. The constructor
 * builds a service container from an in-memory JSON configuration that defines several
 * applications. Each test resolves a provider or the configuration resolver from that container,
 * stores small text streams, and checks the returned addresses, the files on disk and what is read
 * back. xUnit creates a new instance for each test and calls Dispose after it, so no test sees
 * another's files.
 */
using System.Text;

using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

using GALREVAN.FileManagementService.Business;
using GALREVAN.FileManagementService.Business.StorageProviders;
using GALREVAN.FileManagementService.Entities;
using GALREVAN.FileManagementService.StorageProviders.Business;
using GALREVAN.FileService.StorageProviders.Business;
using GALREVAN.Framework.ApiUtils.Authentication;

using SkiaSharp;
using Xunit;

using IStorageProviderResolver = GALREVAN.FileManagementService.Business.StorageProviders.IStorageProviderResolver;

namespace GALREVAN.FileManagementService.Tests
{
    public class StorageTests : IDisposable
    {
        /// <summary>
        /// A new GUID per instance gives each test its own storage root, which the settings below
        /// use as StoragePath.
        /// </summary>
        private readonly string _storagePath = Path.Combine(Path.GetTempPath(), "storage tests " + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Expected paths embed the current local date, with a four-digit year and zero-padded
        /// month and day between slashes.
        /// </summary>
        private readonly string _today = DateTime.Now.ToString("yyyy") + "/" + DateTime.Now.ToString("MM") + "/" + DateTime.Now.ToString("dd");
        private readonly ServiceProvider _services;

        public StorageTests()
        {
            // The $$ raw string keeps single braces literal and fills in only the doubled ones.
            // The applications cover each way a provider is chosen: own names one in its own
            // section and another in the StorageProviders map, listed appears only in the map,
            // blank maps to an empty name, and docs is absent from the map.
            var settings = $$"""
                {
                  "FileSettings": {
                    "StoragePath": "{{_storagePath}}", "StorageUrl": "http://localhost/files", "UseLinuxPath": true,
                    "SupportTypes": [ ".pdf" ], "MaxFileSize": 100,
                    "StorageProviders": { "default": "FileStorageProvider", "own": "FileStorageProvider", "listed": "FakeStorageProvider", "blank": "" }
                  },
                  "own": { "StorageProvider": "FakeStorageProvider", "SupportedTypes": [ ".png" ] },
                  "docs": { "SupportedTypes": [], "MaxUploadFileContentLength": 0, "DownloadUrl": "http://localhost/download", "PermissionValidator": "DocValidator" }
                }
                """;
            var configuration = new ConfigurationBuilder().AddJsonStream(new MemoryStream(Encoding.UTF8.GetBytes(settings))).Build();
            var services = new ServiceCollection();
            services.AddSingleton<IConfiguration>(configuration);
            services.AddSingleton(configuration.GetSection("FileSettings").Get<FileSettings>());
            // Both providers share the IStorageProvider service, as in the example program, and
            // the resolver chooses between them.
            services.AddSingleton<IStorageProvider, FileStorageProvider>();
            services.AddSingleton<IStorageProvider, FakeStorageProvider>();
            services.AddSingleton<IConfigurationResolver, ConfigurationResolver>();
            services.AddSingleton<IStorageProviderResolver, StorageProviderResolver>();
            _services = services.BuildServiceProvider();
        }

        private IStorageProviderResolver Resolver => _services.GetRequiredService<IStorageProviderResolver>();

        private IConfigurationResolver Configuration => _services.GetRequiredService<IConfigurationResolver>();

        public void Dispose()
        {
            _services.Dispose();
            // Not every test writes files, so the folder may never have been created.
            if (Directory.Exists(_storagePath))
            {
                Directory.Delete(_storagePath, true);
            }
        }

        /// <summary>
        /// ApplicationId and Name are set before storing because the tests expect both in the
        /// stored path. The returned location is kept as FileUrl, as a caller would keep it.
        /// </summary>
        private static async Task<FileEntity> Store(IStorageProvider provider, string applicationId, string name, string content)
        {
            var fileEntity = new FileEntity { ApplicationId = applicationId, Name = name };
            fileEntity.FileUrl = await provider.StoreContentAsync(fileEntity, new MemoryStream(Encoding.UTF8.GetBytes(content)), new RequestUser());
            return fileEntity;
        }

        [Fact]
        public async Task StoresFilesOfAnApplicationAndDownloadsThemBack()
        {
            var provider = await Resolver.GetStorageProvider("docs");
            var report = await Store(provider, "docs", "report.pdf", "pdf content");
            var notes = await Store(provider, "docs", "Đơn giá tháng 1.txt", "notes");

            // Stored paths are relative to StoragePath and use forward slashes, since UseLinuxPath
            // is true. The absolute address puts StorageUrl in front of that path.
            Assert.Equal($"/docs/{_today}/report.pdf", report.FileUrl);
            Assert.Equal($"http://localhost/files/docs/{_today}/report.pdf", report.FileMetadataObject.AbsoluteUri);
            // The name on disk loses its Vietnamese diacritics, while the download name checked
            // below stays the entity's original Name.
            Assert.Equal($"{_storagePath}/docs/{_today}/Don gia thang 1.txt", notes.FileMetadataObject.FilePath);
            foreach (var (fileEntity, content, contentType) in new[] { (report, "pdf content", "application/pdf"), (notes, "notes", "text/plain") })
            {
                var result = Assert.IsType<FileContentResult>(await provider.GetFileContentAsync(fileEntity));
                Assert.Equal(content, Encoding.UTF8.GetString(result.FileContents));
                Assert.Equal(contentType, result.ContentType);
                Assert.Equal(fileEntity.Name, result.FileDownloadName);
            }

            // An empty stream is refused with the message UploadedFileEmpty.
            var error = await Assert.ThrowsAsync<ArgumentException>(() => provider.StoreContentAsync(new FileEntity { ApplicationId = "docs", Name = "empty.txt" }, new MemoryStream(), new RequestUser()));
            Assert.Equal("UploadedFileEmpty", error.Message);
        }

        [Fact]
        public async Task ReadsTheStreamOfFileUrlBeforeTheMetadataPath()
        {
            var provider = await Resolver.GetStorageProvider("docs");
            var first = await Store(provider, "docs", "first.txt", "first");
            var second = await Store(provider, "docs", "second.txt", "second");

            // byMetadata has no FileUrl, so its read must fall back to the metadata path. both
            // points FileUrl at second and its metadata at first, so reading "second" shows that
            // FileUrl wins.
            var byMetadata = new FileEntity { FileMetadataObject = first.FileMetadataObject };
            var both = new FileEntity { FileUrl = second.FileUrl, FileMetadataObject = first.FileMetadataObject };

            Assert.Equal("first", new StreamReader(await provider.GetFileContentStreamAsync(byMetadata)).ReadToEnd());
            Assert.Equal("second", new StreamReader(await provider.GetFileContentStreamAsync(both)).ReadToEnd());

            // A provider built directly with UseLinuxPath false must still find a FileUrl with a
            // leading forward slash under StoragePath. root.txt can be written only because the
            // stores above already created the folder.
            var windowsForm = new FileStorageProvider(new FileSettings { StoragePath = _storagePath, UseLinuxPath = false });
            File.WriteAllText(Path.Combine(_storagePath, "root.txt"), "root");
            Assert.Equal("root", new StreamReader(await windowsForm.GetFileContentStreamAsync(new FileEntity { FileUrl = "/root.txt" })).ReadToEnd());
        }

        [Fact]
        public async Task StoresThePreviewAsPngBesideTheFileAndKeepsTheFile()
        {
            var provider = await Resolver.GetStorageProvider("docs");
            var photo = await Store(provider, "docs", "photo.PNG", "original");

            using var bitmap = new SKBitmap(3, 2);
            var address = await provider.StorePreviewImageAsync(bitmap, photo, new RequestUser());

            // The preview name turns the original's dot into an underscore and adds _preview.jpg,
            // so photo.PNG gives photo_PNG_preview.jpg, and the returned address is absolute.
            Assert.Equal($"http://localhost/files/docs/{_today}/photo_PNG_preview.jpg", address);
            // SKCodec reads the encoded header, so this checks that the bytes are PNG despite the
            // .jpg name and that the 3 by 2 size is kept. The original file keeps its content.
            using var preview = SKCodec.Create($"{_storagePath}/docs/{_today}/photo_PNG_preview.jpg");
            Assert.Equal(SKEncodedImageFormat.Png, preview.EncodedFormat);
            Assert.Equal((3, 2), (preview.Info.Width, preview.Info.Height));
            Assert.Equal("original", File.ReadAllText(photo.FileMetadataObject.FilePath));
        }

        [Fact]
        public async Task FakeStorageMakesUpAddressesAndRefusesReads()
        {
            // Taken by name, so the application's settings play no part in choosing it.
            var provider = Resolver.GetStorageProviderByName("FakeStorageProvider");
            var first = await Store(provider, "own", "a.png", "a");
            var second = await Store(provider, "own", "a.png", "a");

            Assert.NotEqual(first.FileUrl, second.FileUrl);
            Assert.Contains(_storagePath, first.FileUrl);
            Assert.Contains(_storagePath, second.FileUrl);
            await Assert.ThrowsAsync<NotSupportedException>(() => provider.GetFileContentAsync(first));
        }

        [Fact]
        public async Task PicksTheProviderOfTheApplication()
        {
            // own takes the provider from its own section over the map, and listed takes it from
            // the map. docs, absent from the map, and blank, mapped to an empty name, both get the
            // default FileStorageProvider.
            Assert.IsType<FakeStorageProvider>(await Resolver.GetStorageProvider("own"));
            Assert.IsType<FakeStorageProvider>(await Resolver.GetStorageProvider("listed"));
            Assert.IsType<FileStorageProvider>(await Resolver.GetStorageProvider("docs"));
            Assert.IsType<FileStorageProvider>(await Resolver.GetStorageProvider("blank"));

            // An unknown name throws a plain Exception rather than a more specific type.
            var error = Assert.Throws<Exception>(() => Resolver.GetStorageProviderByName("FtpStorageProvider"));
            Assert.StartsWith("Cannot find storage service", error.Message);
        }

        [Fact]
        public async Task ReadsTheSettingsOfTheApplication()
        {
            Assert.Equal(new[] { ".png" }, await Configuration.GetSupportTypes("own"));
            // docs has an empty list of its own, yet the global .pdf list is expected.
            Assert.Equal(new[] { ".pdf" }, await Configuration.GetSupportTypes("docs"));
            // The zero limit of docs is kept, while own, which sets none, gets the global
            // MaxFileSize of 100.
            Assert.Equal(0, await Configuration.GetMaxFileLength("docs"));
            Assert.Equal(100, await Configuration.GetMaxFileLength("own"));
            Assert.Equal("http://localhost/download", await Configuration.GetDownloadUrl("docs"));
            Assert.Equal("DocValidator", await Configuration.GetPermissionValidator("docs"));
        }

        [Fact]
        public void JoinsStoredPathsOntoStorageUrl()
        {
            var fileSettings = _services.GetRequiredService<FileSettings>();

            // An address that is already absolute passes through unchanged. A path under
            // StoragePath, even with backslashes, is cut to its relative part and joined onto
            // StorageUrl with forward slashes.
            Assert.Equal("https://cdn.localhost/a.png", FileStorageUtils.GetAbsoluteFileUrl(fileSettings, "https://cdn.localhost/a.png"));
            Assert.Equal("http://localhost/files/docs/a.png", FileStorageUtils.GetAbsoluteFileUrl(fileSettings, $"{_storagePath}\\docs\\a.png"));
        }
    }
}
