using System.Runtime.CompilerServices;

namespace OrderPrintTool.Tests.Support;

/// <summary>
/// Points the application-data folder (XDG_CONFIG_HOME) at one temp folder before any test code runs, so
/// no test writes settings.json or a database under the user's ~/.config. Removed when the run ends.
/// </summary>
public static class TestConfig
{
    public static string Dir { get; private set; } = string.Empty;

    [ModuleInitializer]
    internal static void Initialize()
    {
        Dir = Directory.CreateTempSubdirectory("opt-config-").FullName;
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Dir);
        AppDomain.CurrentDomain.ProcessExit += (_, _) =>
        {
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        };
    }

    /// <summary>Waits until <paramref name="done"/> holds, at most <paramref name="seconds"/>, and asserts it.</summary>
    public static async Task Until(Func<bool> done, int seconds = 60)
    {
        for (var end = DateTime.UtcNow.AddSeconds(seconds); !done() && DateTime.UtcNow < end;)
            await Task.Delay(50);
        Xunit.Assert.True(done());
    }
}
