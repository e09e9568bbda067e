// Stand-in for MatBlazor's IMatFileUploadEntry, which no registry here serves: one chosen file,
// read from the browser through Blazor's IBrowserFile.
using Microsoft.AspNetCore.Components.Forms;

namespace MatBlazor;

public interface IMatFileUploadEntry
{
    string Name { get; }

    long Size { get; }

    Task WriteToStreamAsync(Stream stream);
}

internal class BrowserFileUploadEntry(IBrowserFile file) : IMatFileUploadEntry
{
    public string Name => file.Name;

    public long Size => file.Size;

    public async Task WriteToStreamAsync(Stream stream)
    {
        await using var source = file.OpenReadStream(maxAllowedSize: file.Size);
        await source.CopyToAsync(stream);
    }
}
