using System;
using System.CodeDom.Compiler;
using System.IO;
using System.IO.Compression;
using System.Threading;
using Microsoft.CSharp;
using Xunit;

// Each test starts the launcher through the start's Main in a fresh working directory, which holds C:/Users/Public/.
public class LauncherTests : IDisposable
{
    const string Root = "C:/Users/Public/VelraRix/";
    readonly string home = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    readonly string versionUrl;

    public LauncherTests()
    {
        Directory.CreateDirectory(Path.Combine(home, Root + "RMLauncher"));
        Directory.SetCurrentDirectory(home);
        // The tests read this list as 1.1 being the current version, so a 1.1 launcher counts as
        // up to date and a 1.0 launcher as behind.
        Write("version/VelraRix-main/LauncherVersion.txt", "1.0\n1.1\n");
        versionUrl = "Download_Launch_Version=" + ZipUrl("version");
    }

    public void Dispose()
    {
        Directory.SetCurrentDirectory(Path.GetTempPath());
        Directory.Delete(home, true);
    }

    static string Run(params string[] args)
    {
        StringWriter output = new StringWriter();
        TextWriter console = Console.Out;
        // Console.Out is restored in finally so that, if Main throws, later output does not go
        // into this test's StringWriter.
        Console.SetOut(output);
        try
        {
            LauncherScene.Main(args);
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    static void Write(string path, string text)
    {
        // Every caller passes a path with a folder part, because an empty directory name makes
        // CreateDirectory throw.
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, text);
    }

    static string ZipUrl(string folder)
    {
        // The zip holds the folder's contents but not the folder itself. It fails if the zip
        // already exists, so each folder is zipped at most once per test.
        ZipFile.CreateFromDirectory(folder, folder + ".zip");
        return new Uri(Path.GetFullPath(folder + ".zip")).AbsoluteUri;
    }

    // The update's files, with Launcher.bat and RMLauncher.exe a .NET program that leaves path.ran when it runs.
    static void UpdateFolder(string folder)
    {
        // The program marks the path it is run from, so the copy named Launcher.bat leaves
        // Launcher.bat.ran.
        string program = "class Mark { static void Main() { System.IO.File.WriteAllText(System.Reflection.Assembly.GetEntryAssembly().Location + \".ran\", \"\"); } }";
        CompilerParameters options = new CompilerParameters { GenerateExecutable = true, OutputAssembly = Path.GetFullPath("mark.exe") };
        Assert.Empty(new CSharpCodeProvider().CompileAssemblyFromSource(options, program).Errors);
        Write("dll/UnityPlayer.dll", "dll");
        Write("res/sharedassets0.assets.resS", "res");
        Directory.CreateDirectory(folder + "/RMLauncher_Data");
        ZipFile.CreateFromDirectory("dll", folder + "/UnityDll.zip");
        ZipFile.CreateFromDirectory("res", folder + "/RMLauncher_Data/sharedassets0.assets.resS.zip");
        // The same executable goes under a .bat name so Ran can tell which copy was started.
        File.Copy("mark.exe", folder + "/Launcher.bat");
        File.Copy("mark.exe", folder + "/RMLauncher.exe");
    }

    static bool Ran(string path)
    {
        // The started program runs as its own process, so this polls up to 100 times at 100 ms,
        // about ten seconds.
        for (int i = 0; i < 100 && !File.Exists(path + ".ran"); i++)
        {
            Thread.Sleep(100);
        }
        return File.Exists(path + ".ran");
    }

    [Fact]
    public void FirstStartSavesTheProfileAndALaterStartLoadsIt()
    {
        Run(versionUrl, "Version_Launcher=1.1");
        Assert.Equal("{\"New_Launcher\":false,\"Version_Launcher\":\"1.1\"}", File.ReadAllText(Root + "rzz/player.rzz"));
        // Shows 1.1 even though 0.5 is passed, so the saved profile overrides the inspector value.
        Assert.Contains("Version: 1.1", Run(versionUrl, "Version_Launcher=0.5"));
    }

    [Fact]
    public void CorruptedProfileIsIgnored()
    {
        Write(Root + "rzz/player.rzz", "not json");
        // FromJson throws on this text, and the launcher keeps the inspector value.
        Assert.Contains("Version: 0.5", Run("Version_Launcher=0.5"));
    }

    [Theory]
    [InlineData("1.1", true, false, true)]
    [InlineData("1.0", false, true, true)]
    [InlineData("1.1", false, false, false)]
    public void VersionCheckShowsGamesOrNewVersion(string version, bool games, bool newVersion, bool reachable)
    {
        string url = reachable ? versionUrl : "Download_Launch_Version=file:///nowhere/version.zip";
        string shown = Run(url, "Version_Launcher=" + version);
        Assert.Contains("Games button shown: " + games, shown);
        Assert.Contains("New version message shown: " + newVersion, shown);
        Assert.False(File.Exists(Root + "RMLauncher/LauncherVersion.zip"));
        Assert.False(File.Exists(Root + "RMLauncher/VelraRix-main/LauncherVersion.txt"));
    }

    [Fact]
    public void LinkButtonsOpenTheirUrls()
    {
        string shown = Run("Web_Site=w", "News_1=n1", "News_2=n2", "Social_1=f", "Social_2=d", "Social_3=y", "WebSite", "News1", "News2", "Facebook", "Discord", "Youtube");
        // Field values are set before any click, and the URLs open in click order.
        Assert.Contains("Open URL: w\nOpen URL: n1\nOpen URL: n2\nOpen URL: f\nOpen URL: d\nOpen URL: y\n", shown);
    }

    [Fact]
    public void DownloadNewVersionFetchesTheUpdateAndStartsIt()
    {
        UpdateFolder("update/VelraRix-Test");
        Assert.Contains("Launcher quits", Run(versionUrl, "Version_Launcher=1.0", "Download_new_Launcher=" + ZipUrl("update"), "DownloadNewVersion"));
        Assert.True(File.Exists(Root + "temp/VelraRix-Test/UnityPlayer.dll"));
        Assert.True(File.Exists(Root + "temp/VelraRix-Test/RMLauncher_Data/sharedassets0.assets.resS"));
        Assert.True(File.Exists(Root + "temp/VelraRix-Test/RMLauncher.exe"));
        Assert.True(Ran(Root + "temp/VelraRix-Test/Launcher.bat"));
        Assert.Equal("{\"New_Launcher\":true,\"Version_Launcher\":\"1.1\"}", File.ReadAllText(Root + "rzz/player.rzz"));
    }

    [Fact]
    public void NextStartAppliesTheUpdate()
    {
        // Places the update as if a download had already finished, so only the start-up step is
        // tested.
        UpdateFolder(Root + "temp/VelraRix-Test");
        Write(Root + "RMLauncher/old.txt", "old");
        Run(versionUrl, "Version_Launcher=1.1", "New_Launcher=true");
        Assert.False(File.Exists(Root + "RMLauncher/old.txt"));
        Assert.True(File.Exists(Root + "RMLauncher/UnityDll.zip"));
        Assert.True(Ran(Root + "RMLauncher/RMLauncher.exe"));
        Assert.Contains("\"New_Launcher\":false", File.ReadAllText(Root + "rzz/player.rzz"));
        // The temp folder is gone only after a second start.
        Run(versionUrl);
        Assert.False(Directory.Exists(Root + "temp/VelraRix-Test"));
    }
}
