using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Hosting;

namespace Quasator.Tests;

/// <summary>
/// Debian's aiosmtpd as the real SMTP server on a free local port; it prints each mail it
/// receives, and the mails are read from that output.
/// </summary>
public sealed class MailServer : IDisposable
{
    readonly Process process;
    readonly StringBuilder output = new();

    public int Port { get; }

    public MailServer()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();

        process = Process.Start(new ProcessStartInfo("/usr/bin/python3", $"-u -m aiosmtpd -n -l 127.0.0.1:{Port}") { RedirectStandardOutput = true });
        process.OutputDataReceived += (_, line) => { lock (output) output.AppendLine(line.Data); };
        process.BeginOutputReadLine();

        for (var tries = 0; ; tries++)
        {
            try { using var probe = new TcpClient("127.0.0.1", Port); return; }
            catch (SocketException) when (tries < 100) { Thread.Sleep(100); }
        }
    }

    /// <summary>
    /// The decoded body of the newest mail to that address whose body matches the pattern: the
    /// first group of the match.
    /// </summary>
    public async Task<string> Find(string to, string pattern)
    {
        for (var tries = 0; tries < 100; tries++)
        {
            string text;
            lock (output) text = output.ToString();
            var mails = text.Split("---------- MESSAGE FOLLOWS ----------").Where(mail => mail.Contains($"To: {to}"));
            var match = mails.Select(mail => Regex.Match(QuotedPrintable(mail), pattern)).LastOrDefault(found => found.Success);
            if (match != null)
                return match.Groups[1].Value;
            await Task.Delay(100);
        }
        throw new TimeoutException($"No mail to {to} matching {pattern}");
    }

    static string QuotedPrintable(string text) =>
        Regex.Replace(Regex.Replace(text, "=\r?\n", ""), "=([0-9A-F]{2})", hex => ((char)Convert.ToInt32(hex.Groups[1].Value, 16)).ToString());

    public void Dispose()
    {
        if (process.HasExited)
            return;
        process.Kill();
        process.WaitForExit();
    }
}

/// <summary>
/// The server in process, sending its mail to a MailServer of its own.
/// </summary>
public class MailingQuasatorFactory : QuasatorFactory
{
    public MailServer Mail { get; } = new();

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        base.ConfigureWebHost(builder);
        builder.UseSetting("Smtp:Port", Mail.Port.ToString());
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        Mail.Dispose();
    }
}
