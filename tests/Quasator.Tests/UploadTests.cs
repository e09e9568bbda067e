/*
 * Integration tests that drive the upload endpoint and the event pages through one
 * QuasatorFactory, which every test in the class shares. The first test posts two files and reads
 * each stored record back from its returned path. It then links one file to a new event and
 * renders ShowEvent to find it in the carousel. The second test expects AddEvent to report a
 * failed upload, and the third expects refused requests to store nothing.
 */
extern alias client;
using Bunit;
using client::Quasator.Client.Pages.Transactional.Event;
using Microsoft.AspNetCore.Components.Forms;
using System.Net;
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Text.Json;

namespace Quasator.Tests;

/// <summary>
/// Event photos: the upload endpoint that AddEvent posts to, and ShowEvent's carousel.
/// </summary>
public class UploadTests : IClassFixture<QuasatorFactory>
{
    readonly QuasatorFactory factory;

    public UploadTests(QuasatorFactory factory) => this.factory = factory;

    static MultipartFormDataContent Files(params (string Name, byte[] Bytes)[] files)
    {
        var content = new MultipartFormDataContent();
        foreach (var file in files)
            content.Add(new ByteArrayContent(file.Bytes), "file", file.Name);
        return content;
    }

    [Fact]
    public async Task UploadedFilesAreStoredAndShownWithTheirEvent()
    {
        using var context = new PageContext(factory);
        var photo = new byte[] { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 };
        // Holds the bytes 0 to 255 repeated up to 5000 bytes; with the 7-byte photo this gives the
        // 5007 bytes asserted below.
        var scan = Enumerable.Range(0, 5000).Select(i => (byte)i).ToArray();

        var response = await context.Http.PostAsync("file/upload-stream-multipartreader", Files(("photo.png", photo), ("scan.jpg", scan)));
        var summary = await response.Content.ReadFromJsonAsync<JsonElement>();

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Equal(2, summary.GetProperty("totalFilesUploaded").GetInt32());
        Assert.Equal("5007 bytes", summary.GetProperty("totalSizeUploaded").GetString());
        Assert.Empty(summary.GetProperty("notUploadedFiles").EnumerateArray());
        var paths = summary.GetProperty("filePaths").EnumerateArray().Select(path => path.GetString()).ToArray();
        // Zip pairs the returned paths with the inputs in posting order, so this assumes filePaths
        // keeps upload order.
        foreach (var (path, bytes) in paths.Zip(new[] { photo, scan }))
        {
            var stored = await context.Http.GetFromJsonAsync<JsonElement>(path);
            Assert.Equal(bytes, stored.GetProperty("BlobFile").GetBytesFromBase64());
            // Convert.ToHexString yields uppercase hex, so HashCode must be uppercase SHA-256 hex.
            Assert.Equal(Convert.ToHexString(SHA256.HashData(bytes)), stored.GetProperty("HashCode").GetString());
        }

        await context.SignInAsNewUser("photos@example.com");
        var type = await context.Post("TypeOfEvents", new { Name = "Hail" });
        var id = await context.Post("Events", new { TypeOfEventId = type, Observation = "dented cars" });
        // Only the photo is linked, so the carousel should show exactly that image.
        var fileId = (await context.Http.GetFromJsonAsync<JsonElement>(paths[0])).GetProperty("Id").GetInt64();
        await context.Post("EventFiles", new { EventId = id, FileId = fileId });

        var page = context.Render<ShowEvent>(parameters => parameters.Add(p => p.Id, id));
        // WaitForAssertion re-runs the check on each render until it passes or times out.
        page.WaitForAssertion(() => Assert.Equal($"data:image/png;base64,{Convert.ToBase64String(photo)}", page.Find(".rz-carousel img").GetAttribute("src")));
    }

    [Fact]
    public void AddEventReportsAnUploadThatCannotBeSent()
    {
        using var context = new PageContext(factory);
        var page = context.Render<AddEvent>();

        // Nothing listens on https://localhost:5001, where AddEvent sends its uploads, in the tests.
        page.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary(new byte[] { 1, 2, 3 }, "photo.png"));

        context.Notifications.WaitForAssertion(() => Assert.Contains("Unable to upload file", context.Notifications.Markup));
        // A failed upload must not be listed on the page.
        Assert.DoesNotContain("photo.png", page.Markup);
    }

    [Fact]
    public async Task RequestWithoutAFileIsRefused()
    {
        using var client = factory.CreateClient();
        async Task<int> StoredFiles() => (await client.GetFromJsonAsync<JsonElement>("odata/quasator/Files")).GetProperty("value").GetArrayLength();
        // Counting first keeps the final check valid while other tests add files through the
        // shared factory.
        var before = await StoredFiles();
        var fieldsOnly = new MultipartFormDataContent { { new StringContent("no file here"), "note" } };

        var multipart = await client.PostAsync("file/upload-stream-multipartreader", fieldsOnly);
        // This request is not multipart at all.
        var plain = await client.PostAsync("file/upload-stream-multipartreader", new StringContent("no file"));

        Assert.Equal(HttpStatusCode.BadRequest, multipart.StatusCode);
        Assert.Equal(0, (await multipart.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("totalFilesUploaded").GetInt32());
        Assert.Equal(HttpStatusCode.BadRequest, plain.StatusCode);
        Assert.Equal(before, await StoredFiles());
    }
}
