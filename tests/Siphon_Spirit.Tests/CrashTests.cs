using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;
using static Siphon_Spirit.Tests.GameFixture;

namespace Siphon_Spirit.Tests
{
    // A crash mails its log through the mail server setting, then shows the notice.
    [Collection("Game")]
    public class CrashTests
    {
        /// <summary>
        /// A display number from 50 to 89 derived from the process id keeps parallel runs apart;
        /// ids that differ by a multiple of 40 share one.
        /// </summary>
        private static string display = ":" + (50 + Environment.ProcessId % 40);

        [Fact]
        public void CrashMailsItsLogAndShowsTheNotice()
        {
            // a copy of the game whose credits page is missing, on its own display and home
            string work = Path.Combine(Home, "crash");
            string game = Path.Combine(work, "game");
            foreach (string file in Directory.GetFiles(AppContext.BaseDirectory, "*", SearchOption.AllDirectories))
            {
                string copy = Path.Combine(game, Path.GetRelativePath(AppContext.BaseDirectory, file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy, true);
            }
            // Deleted from the copy only, so the build output stays intact for other tests.
            File.Delete(Path.Combine(game, "Content", "creditsPage.png"));
            Directory.CreateDirectory(work + "/Documents/Siphon Spirit/Saves");
            File.WriteAllLines(work + "/Documents/Siphon Spirit/Saves/Options.sav", new[] { "1", "1", "False", "1", "False" });
            // Climbs five levels from the test build output to reach the stubs folder.
            string stub = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../stubs/smtp_stub.py"));
            Process screen = Process.Start("Xvfb", display + " -screen 0 1024x768x24");
            Process server = Process.Start(new ProcessStartInfo("python3", stub + " --out " + work + "/mail --cert-out " + work + "/cert.pem") { RedirectStandardOutput = true });
            Process crash = null;
            try
            {
                // Waits for the stub's first line, so the game does not start before the server
                // accepts mail.
                Assert.StartsWith("ready", server.StandardOutput.ReadLine());
                ProcessStartInfo info = new ProcessStartInfo("dotnet", "\"Siphon Spirit.dll\"") { WorkingDirectory = game };
                info.Environment["SIPHON_SMTP_HOST"] = "127.0.0.1";
                // Points TLS at the certificate the stub wrote, so the game accepts the stub's
                // connection.
                info.Environment["SSL_CERT_FILE"] = work + "/cert.pem";
                info.Environment["HOME"] = work;
                info.Environment["DISPLAY"] = display;
                info.Environment["LP_NUM_THREADS"] = "0";  // llvmpipe draws on the game's thread: a crash mid-frame can't hang its teardown
                crash = Process.Start(info);
                // the player opens the credits: the game crashes
                WaitFor(() =>
                {
                    // Clicks are repeated until mail appears, since the menu may not yet take
                    // input.
                    XdoOn("mousemove", "500", "700", "mousedown", "1", "sleep", "0.1", "mouseup", "1", "sleep", "0.5");
                    return Directory.GetFiles(work + "/mail").Length > 0;
                }, 240);
                string mail = File.ReadAllText(Directory.GetFiles(work + "/mail")[0]);
                Assert.Contains("Subject: Siphon Spirit Crash Log Version 1.06 Alpha", mail);
                Assert.Contains("To: crash.reports@studio.example", mail);
                // The body starts at the first blank line; quoted-printable soft breaks are
                // removed so a name split across lines still matches.
                string body = mail.Substring(mail.IndexOf("\r\n\r\n")).Replace("=\r\n", "");
                Assert.Contains("creditsPage", body);
                Assert.Contains("Attempting to load the texture", body);
                // then the notice shows and waits for the player
                WaitFor(Notice);
                // The notice blocks for the player, so the game process must still be running.
                Assert.False(crash.HasExited);

                // with the mail server gone, the crash still ends at the notice
                crash.Kill(true);
                crash.WaitForExit();
                server.Kill();
                server.WaitForExit();
                crash = Process.Start(info);
                // Waits for the game's own window before clicking, since the click target is
                // inside it.
                WaitFor(() => Windows().Any(g => g.Contains("1024x768")), 240);
                WaitFor(() =>
                {
                    // An exit before the notice fails at once instead of running out the wait.
                    Assert.False(crash.HasExited);
                    XdoOn("mousemove", "500", "700", "mousedown", "1", "sleep", "0.1", "mouseup", "1", "sleep", "0.5");
                    return Notice();
                }, 240);
            }
            finally
            {
                server.Kill();
                if (crash != null && !crash.HasExited)
                {
                    crash.Kill(true);
                }
                // SIGTERM, so Xvfb removes its lock and socket
                Process.Start("kill", screen.Id.ToString()).WaitForExit();
                screen.WaitForExit();
            }
        }

        // The geometry of each visible window of the game's name
        private static string[] Windows()
        {
            // An empty search pattern matches every visible window; each one is then named and
            // measured with separate xdotool calls.
            return XdoOn("search", "--onlyvisible", "").Split('\n')
                .Where(w => XdoOn("getwindowname", w) == "Siphon Spirit").Select(w => XdoOn("getwindowgeometry", w)).ToArray();
        }

        // The notice: such a window other than the game's own 1024x768 one
        private static bool Notice()
        {
            return Windows().Any(g => !g.Contains("1024x768"));
        }

        private static string XdoOn(params string[] args)
        {
            // Always targets the test's own display rather than the one the runner inherits.
            ProcessStartInfo info = new ProcessStartInfo("xdotool", args) { RedirectStandardOutput = true };
            info.Environment["DISPLAY"] = display;
            Process p = Process.Start(info);
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return output.Trim();
        }
    }
}
