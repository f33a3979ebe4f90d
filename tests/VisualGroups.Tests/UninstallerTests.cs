// The uninstaller (VG_DeinstallComponents): run as a process under Mono against its own registry and folders.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

public class UninstallerTests
{
    /// <summary>
    /// The uninstaller executable is built under the repository root and started through
    /// Harness.Mono by each test.
    /// </summary>
    static readonly string Exe = Path.Combine(Harness.Root, "VG_DeinstallComponents/bin/VG_DeinstallComponents/VG_DeinstallComponents.exe");

    // A temp machine: registry with the Tracing key of module "installer", HOME and a working folder.
    static string machine(out string registry, out string home, out string logs)
    {
        // Each call gets a new temporary directory, so the tests share no files or registry.
        string dir = Harness.TempDir();
        registry = Path.Combine(dir, "registry");
        home = Path.Combine(dir, "home");
        logs = Path.Combine(dir, "logs");
        Directory.CreateDirectory(home);
        Directory.CreateDirectory(logs);
        // The log file name is joined with a backslash. On Linux that makes a file named
        // "logs\installer.log" directly in dir rather than inside logs, which is why log_text
        // searches dir.
        Harness.WriteRegistryKey(registry, @"SOFTWARE\Velvodex\VisualGroups\installer\CurrentVersion\Tracing",
            new Dictionary<string, string> { { "logfile", logs + @"\installer.log" }, { "installer", "4" } });
        return dir;
    }

    /// <summary>
    /// Every .log file in dir whose name contains "installer" is read and joined with newlines.
    /// </summary>
    static string log_text(string dir) =>
        string.Join("\n", Directory.GetFiles(dir).Where(f => f.EndsWith(".log") && f.Contains("installer")).Select(File.ReadAllText));

    [Fact]
    public void removes_installer_shortcuts_and_key()
    {
        string dir = machine(out string registry, out string home, out string logs);
        string install = Path.Combine(dir, "install");
        Directory.CreateDirectory(install);
        // installationpath tells the uninstaller where to look for its installer file.
        Harness.WriteRegistryKey(registry, @"SOFTWARE\Velvodex\VisualGroups", new Dictionary<string, string> { { "installationpath", install } });
        // the code joins with backslashes: on Linux these are file names with a backslash in them
        string installer = install + @"\VelvodexPLUSVisualGroupsinstaller.exe";
        // The second argument of the first two Path.Combine calls starts with a backslash. On
        // Linux that is not a rooted path, so each shortcut becomes a file in dir whose name
        // contains backslashes.
        string[] shortcuts = { Path.Combine(dir, @"\SwyxWare\VelvodexVisualGroups.url"), Path.Combine(dir, @"\NetPhone\VelvodexVisualGroups.url"), Path.Combine(home, "Desktop") + @"\SwyxVisualGroups.url" };
        File.WriteAllText(installer, "x");
        foreach (string s in shortcuts) File.WriteAllText(s, "[InternetShortcut]");

        // The uninstaller runs with dir as its working folder. MONO_REGISTRY_PATH points Mono's
        // registry at this machine's folder, and HOME points at its home.
        int rc = Harness.Mono(Exe, dir, new Dictionary<string, string> { { "MONO_REGISTRY_PATH", registry }, { "HOME", home } });

        Assert.Equal(0, rc);
        Assert.False(File.Exists(installer));
        Assert.All(shortcuts, s => Assert.False(File.Exists(s)));
        // Deleting the key removes its folder from the file-based registry.
        Assert.False(Directory.Exists(Path.Combine(registry, "LocalMachine/software/velvodex/visualgroups")));
        string log = log_text(dir);
        Assert.Contains("Trying to delete " + installer, log);
        Assert.Contains("Trying to delete 32 bits registry.", log);
    }

    [Fact]
    public void without_installationpath_deletes_only_what_the_empty_path_names()
    {
        string dir = machine(out string registry, out string home, out string logs);
        // This file's name has no leading backslash, so it is not the one the uninstaller targets.
        string other = Path.Combine(dir, "VelvodexPLUSVisualGroupsinstaller.exe");
        File.WriteAllText(other, "x");

        int rc = Harness.Mono(Exe, dir, new Dictionary<string, string> { { "MONO_REGISTRY_PATH", registry }, { "HOME", home } });

        Assert.Equal(0, rc);
        Assert.True(File.Exists(other));
        // With no installationpath, the installer path is only a backslash and the file name. That
        // names a different file in the working folder, so the file above survives and the log
        // shows the attempted name.
        Assert.Contains(@"Trying to delete \VelvodexPLUSVisualGroupsinstaller.exe", log_text(dir));
    }
}
