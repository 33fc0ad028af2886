using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace RalraRex.Tests.UnRegisterExtensions
{
    /// <summary>
    /// Runs a copy of UnRegisterExtensions.exe (with the stand-ins it drives) from a temporary
    /// install folder, as the uninstaller does.
    /// </summary>
    public class UninstallHelperTests
    {
        private readonly string install = Path.Combine(Path.GetTempPath(), "unreg-" + Guid.NewGuid().ToString("N"));
        private readonly string opened = Path.GetTempFileName();

        private void run(params string[] args)
        {
            string built = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ".."));
            Directory.CreateDirectory(Path.Combine(install, "~updates", "old"));
            foreach (string name in new[] { "UnRegisterExtensions.exe", "cmd.exe", "RestartExplorer.exe", "RegisterExtensionDotNet20_x86.exe", "RegisterExtensionDotNet20_x64.exe" })
                File.Copy(Path.Combine(built, name), Path.Combine(install, name));
            string viewer = Path.Combine(Path.GetTempPath(), "viewer-" + Guid.NewGuid().ToString("N") + ".sh");
            File.WriteAllText(viewer, "#!/bin/sh\necho \"$@\" >> " + opened + "\n");
            Process.Start("chmod", "+x " + viewer).WaitForExit();

            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Path.Combine(install, "UnRegisterExtensions.exe") + "\" " + string.Join(" ", args));
            info.UseShellExecute = false;
            info.EnvironmentVariables["MONO_HELP_VIEWER"] = viewer;
            info.EnvironmentVariables["PATH"] = install + ":" + Environment.GetEnvironmentVariable("PATH");
            using (Process p = Process.Start(info))
            {
                Assert.True(p.WaitForExit(60000));
            }
        }

        [Fact]
        public void TwoArgumentsUnregisterClearUpdatesAndOpenQuestionnaire()
        {
            // Short-lived processes come and go while the helper looks for the service's.
            using (Process churn = Process.Start("sh", "-c \"while :; do for i in $(seq 80); do sleep 0.01 & done; wait; done\""))
            {
                try
                {
                    run("BeltaFen", "http://www.beltafen.example");
                }
                finally
                {
                    churn.Kill();
                }
            }
            string log = File.ReadAllText(Path.Combine(install, "debug.txt"));
            Assert.Contains("Attempting to kill service process", log);
            Assert.Contains("RegisterExtensionDotNet20_x86: unregistered MPCBContextMenu.dll", log);
            Assert.Contains("RegisterExtensionDotNet20_x86: unregistered MPCBIconOverlays.dll", log);
            Assert.Contains("RestartExplorer: explorer restarted", log);
            Assert.False(Directory.Exists(Path.Combine(install, "~updates")));
            Assert.True(File.Exists(Path.Combine(install, "UnRegisterExtensions.exe")));
            Assert.Equal("http://www.beltafen.example/BeltaFen", File.ReadAllText(opened).Trim());
        }

        [Fact]
        public void ThreeArgumentsWithDebugDeleteTheInstallFolder()
        {
            run("BeltaFen", "uninstall-survey", "true");
            Assert.False(Directory.Exists(install));
        }

        [Fact]
        public void FourArgumentsOpenPartnerPageAndKeepTheFolder()
        {
            run("BeltaFen", "uninstall-survey", "true", "42");
            Assert.True(File.Exists(Path.Combine(install, "debug.txt")));
            Assert.Equal("http://ep.partnerportal.example/?i=0;0;1;42&v=0&t=dotnet;0&p=uninstall", File.ReadAllText(opened).Trim());
        }
    }
}
