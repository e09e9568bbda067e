/*
 * Holds the result of an upload: how many files were stored and their paths, the total size as
 * text, and the files that were not uploaded.
 */
namespace Quasator.Server.DTO;
public class FileUploadSummary
{
    public int TotalFilesUploaded { get; set; }
    public IList<string> FilePaths { get; set; } = new List<string>();
    public string TotalSizeUploaded { get; set; } = default!;
    public IList<string> NotUploadedFiles { get; set; } = new List<string>();
}
