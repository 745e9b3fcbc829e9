/*
 * Calls the four jobs and PlayAudio directly, with no form, and uses the list's Add as the message
 * callback. The check-up must produce a fixed sequence of lines. Acceleration must empty the real
 * temp folder. Memory clearing must report success for the test process itself. Rubbish cleaning
 * runs against fake drive, profile and Windows folders chosen through environment variables. The
 * tests change process-wide state: environment variables, the saved AUDIO setting and the temp
 * folder.
 */
using AssistantSecurityValmeTec.Properties;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace AssistantSecurityValmeTec
{
    // One class, so that no other test keeps files in the temp folder while 一键加速 empties it.
    public class JobTests
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so this list starts empty in every
        /// test.
        /// </summary>
        private List<string> messages = new List<string>();

        [Fact]
        public void ComprehensiveReportsTheWholeCheckUp()
        {
            ComputerTools.Comprehensive(messages.Add);

            List<string> expected = new List<string>();
            foreach (string stage in new[] { "[系统检验]", "[文件检验]", "[网络检验]", "[进程检验]" })
            {
                // Each stage gives these four lines in this order, so the expected list holds 4 ×
                // 4 + 1 = 17 entries.
                expected.AddRange(new[] { stage, "[安全].....", "[安全]未发现异常", "....." });
            }
            expected.Add(".....全面体检完毕");
            Assert.Equal(expected, messages);
        }

        [Fact]
        public void AccelerateEmptiesTheTempFolder()
        {
            // Accelerate works on Path.GetTempPath, so a loose file and a folder with content are
            // planted there, and one 清理: message is expected for each.
            string file = Path.Combine(Path.GetTempPath(), "junk.tmp");
            string folder = Path.Combine(Path.GetTempPath(), "junk");
            File.WriteAllText(file, "x");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "inner.tmp"), "x");

            ComputerTools.Accelerate(messages.Add);

            Assert.False(File.Exists(file));
            Assert.False(Directory.Exists(folder));
            Assert.Contains(messages, m => m.StartsWith("清理:") && m.EndsWith("junk.tmp"));
            Assert.Contains(messages, m => m.StartsWith("清理:") && m.EndsWith("junk"));
            Assert.Equal("加速完毕", messages.Last());
        }

        [Fact]
        public void ClearMemoryCleansThisProcess()
        {
            string name = Process.GetCurrentProcess().ProcessName;

            ComputerTools.ClearMemory(messages.Add);

            Assert.Contains("成功清理:" + name, messages);
            Assert.DoesNotContain("异常清理:" + name, messages);
        }

        [Fact]
        public void CleanRubbishDeletesJunkAndGoesOnPastAFailingFolder()
        {
            string root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            string drive = Path.Combine(root, "drive");
            string profile = Path.Combine(root, "profile");
            string windows = Path.Combine(root, "windows");
            string[] junk =
            {
                Make(drive, "a.tmp"), Make(drive, "b.log"), Make(drive, "recycled", "c.dat"),
                Make(profile, "cookies", "d.txt"), Make(profile, "AppData", "Local", "Temp", "e.dat"),
                Make(windows, "f.bak"), Make(windows, "temp", "g.dat")
            };
            // These two files must survive: h.txt at the drive folder's top level, and i.tmp
            // nested under sub, while the top-level a.tmp is removed.
            string[] kept = { Make(drive, "h.txt"), Make(drive, "sub", "i.tmp") };
            // Pointing the variables at subfolders of a fresh GUID folder keeps every deletion
            // inside it.
            Environment.SetEnvironmentVariable("systemdrive", drive);
            Environment.SetEnvironmentVariable("userprofile", profile);
            Environment.SetEnvironmentVariable("windir", windows);

            ComputerTools.CleanRubbish(messages.Add);

            Assert.All(junk, path => Assert.False(File.Exists(path), path));
            Assert.All(kept, path => Assert.True(File.Exists(path), path));
            // systemdrive is searched as the drive's root, with a separator after it.
            Assert.Contains(messages, m => m.StartsWith("/def/*.tmp /def/s/" + drive + "\\") && m.EndsWith("a.tmp"));
            // junk[5] is windows\f.bak, and its message carries the plain full path.
            Assert.Contains("/def/*.bak /def/s/" + junk[5], messages);
            Assert.Equal("清除系统垃圾完成", messages.Last());

            // With windir unset, the run is expected to report error 0x1001 and still reach its
            // completion line.
            Environment.SetEnvironmentVariable("windir", null);
            messages.Clear();
            ComputerTools.CleanRubbish(messages.Add);
            Assert.Contains("error 0x1001", messages);
            Assert.Equal("清除系统垃圾完成", messages.Last());

            // With systemdrive unset as well, the job is expected to throw an
            // ArgumentException-derived error before it reports completion.
            Environment.SetEnvironmentVariable("systemdrive", null);
            messages.Clear();
            Assert.ThrowsAny<ArgumentException>(() => ComputerTools.CleanRubbish(messages.Add));
            Assert.DoesNotContain("清除系统垃圾完成", messages);
        }

        [Fact]
        public void PlayAudioPlaysOnlyWhenAudioIsOn()
        {
            // The same stream is passed to both calls, and its Position shows whether playback
            // read it.
            Stream sound = typeof(ConfigSysTools).Assembly.GetManifestResourceStream("AssistantSecurityValmeTec.finish.wav");

            Settings.Default.AUDIO = false;
            ConfigSysTools.PlayAudio(sound);
            // SpinUntil returns false on timeout, so this asserts nothing read the stream within
            // one second while AUDIO is false.
            Assert.False(SpinWait.SpinUntil(() => sound.Position > 0, 1000));

            Settings.Default.AUDIO = true;
            ConfigSysTools.PlayAudio(sound);
            // The stream must be read to its end within five seconds, which works only because the
            // first call left Position at zero.
            Assert.True(SpinWait.SpinUntil(() => sound.Position == sound.Length, 5000));
        }

        /// <summary>
        /// Creates any missing parent folders, writes a one-character file and returns the path;
        /// for example, Make(drive, "recycled", "c.dat") gives drive\recycled\c.dat.
        /// </summary>
        private static string Make(params string[] parts)
        {
            string path = Path.Combine(parts);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, "x");
            return path;
        }
    }
}
