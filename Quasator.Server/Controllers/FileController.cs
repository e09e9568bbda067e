using System.Security.Cryptography;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Net.Http.Headers;
using Quasator.Server.Data;
using Quasator.Server.DTO;

namespace Quasator.Server.Controllers
{
    /// <summary>
    /// Uploads of event photos: each file part of a multipart request, read as a stream, becomes a
    /// row of Files. Linking a file to an event is left to the EventFiles set of the data API.
    /// </summary>
    [Route("file")]
    public partial class FileController : Controller
    {
        private readonly quasatorContext context;

        public FileController(quasatorContext context)
        {
            this.context = context;
        }

        /// <summary>
        /// Answers the FileUploadSummary: the stored files by their key path in the data API, those
        /// that could not be read or stored, and the total size; 400 when no file was stored.
        /// </summary>
        [HttpPost("upload-stream-multipartreader")]
        public async Task<IActionResult> UploadStreamMultipartReader()
        {
            if (!MediaTypeHeaderValue.TryParse(Request.ContentType, out var contentType) || string.IsNullOrEmpty(contentType.Boundary.Value))
                return BadRequest("The request is not multipart");

            var summary = new FileUploadSummary();
            var totalSize = 0L;
            var reader = new MultipartReader(HeaderUtilities.RemoveQuotes(contentType.Boundary).Value, Request.Body);

            for (var section = await reader.ReadNextSectionAsync(); section != null; section = await reader.ReadNextSectionAsync())
            {
                if (!ContentDispositionHeaderValue.TryParse(section.ContentDisposition, out var disposition) || !disposition.IsFileDisposition())
                    continue;

                var fileName = HeaderUtilities.RemoveQuotes(disposition.FileNameStar.HasValue ? disposition.FileNameStar : disposition.FileName).Value;
                try
                {
                    using var bytes = new MemoryStream();
                    await section.Body.CopyToAsync(bytes);
                    var file = new Quasator.Server.Models.quasator.File { BlobFile = bytes.ToArray() };
                    file.HashCode = Convert.ToHexString(SHA256.HashData(file.BlobFile));

                    context.Files.Add(file);
                    context.SaveChanges();

                    summary.FilePaths.Add($"odata/quasator/Files({file.Id})");
                    summary.TotalFilesUploaded++;
                    totalSize += file.BlobFile.Length;
                }
                catch (Exception)
                {
                    context.ChangeTracker.Clear();
                    summary.NotUploadedFiles.Add(fileName);
                }
            }

            summary.TotalSizeUploaded = $"{totalSize} bytes";
            return summary.TotalFilesUploaded > 0 ? Ok(summary) : BadRequest(summary);
        }
    }
}
