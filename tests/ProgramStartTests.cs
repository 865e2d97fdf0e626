/*
 * Starts a copy of the built program under Mono, as a user does, from another empty folder under
 * the test's X display: the first start writes the zip library beside the program and opens its
 * window, and a second start hands over to it and ends at once, leaving the written file alone.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace DSSaveEditor.Tests
{
    public class ProgramStartTests
    {
        private static Process Start(string program, string folder)
        {
            string exe = Path.Combine(program, "DSSaveEditor.exe");
            return Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\"") { WorkingDirectory = folder, UseShellExecute = false });
        }

        [Fact]
        public void FirstStartWritesZipLibraryBesideTheProgramAndSecondStartEndsAtOnce()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string program = Path.Combine(folder, "program");
            string written = Path.Combine(program, "Ionic.Zip.dll");
            byte[] zipLibrary = File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DotNetZip.dll"));
            Directory.CreateDirectory(program);
            foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory))
                File.Copy(file, Path.Combine(program, Path.GetFileName(file)));
            Process first = Start(program, folder);
            try
            {
                for (int i = 0; i < 300 && !(File.Exists(written) && new FileInfo(written).Length == zipLibrary.Length); i++)
                    Thread.Sleep(100);
                Assert.Equal(zipLibrary, File.ReadAllBytes(written));
                Assert.False(File.Exists(Path.Combine(folder, "Ionic.Zip.dll")));

                // Time for the first instance to open its window and take the single-instance
                // place before the second start asks for it.
                Thread.Sleep(5000);
                File.WriteAllText(written, "kept");
                using (Process second = Start(program, folder))
                {
                    Assert.True(second.WaitForExit(30000), "the second start did not end");
                }
                Assert.False(first.HasExited);
                Assert.Equal("kept", File.ReadAllText(written));
            }
            finally
            {
                first.Kill();
                first.Dispose();
                Directory.Delete(folder, true);
            }
        }
    }
}
