// rennovia.Updater: a stand-in for the product's updater program (which is not in the first commit) for local runs.
// It is NOT the product's updater. ZipFileInstaller (006 Services/Update) starts it beside the app as
//   rennovia.Updater <zipPath> <installDir> <appToRestart> <processIdToWaitFor>
// It waits for that process to exit, writes every file of the zip into the install folder (replacing files of the
// same name) and starts the app again: <appToRestart>, else the same path without ".exe", else its .dll via dotnet.
using System.Diagnostics;
using System.IO.Compression;

if (args.Length < 4)
{
    Console.Error.WriteLine("usage: rennovia.Updater <zipPath> <installDir> <appToRestart> <processIdToWaitFor>");
    return 2;
}
var (zipPath, installDir, app, pid) = (args[0], args[1], args[2], int.Parse(args[3]));

try
{
    using var running = Process.GetProcessById(pid);
    running.WaitForExit();
}
catch (ArgumentException)
{
    // The app has already exited.
}

using (var archive = ZipFile.OpenRead(zipPath))
{
    foreach (var entry in archive.Entries.Where(e => e.Name.Length > 0))
    {
        var target = Path.Combine(installDir, entry.FullName);
        Directory.CreateDirectory(Path.GetDirectoryName(target)!);
        // Delete first, so a file still mapped by a running program (this updater's own) keeps its old copy.
        File.Delete(target);
        entry.ExtractToFile(target);
        Console.WriteLine($"updated {entry.FullName}");
    }
}

var exe = File.Exists(app) ? app : Path.ChangeExtension(app, null);
var start = File.Exists(exe) ? new ProcessStartInfo(exe) : new ProcessStartInfo("dotnet", [exe + ".dll"]);
start.WorkingDirectory = installDir;
Process.Start(start);
Console.WriteLine($"restarted {start.FileName}");
return 0;
