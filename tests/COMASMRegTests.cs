/*
 * Runs COMASMReg.exe under mono from its build folder, or calls its Main inside the test process.
 * The tests then check the text it prints or logs and the registry key it leaves behind. Log lines
 * are compared against two fixed three-line sequences, for unregistering and for registering.
 * RegisteredClsid reads the CLSID stored under the GalvavanDBEngine.DBEngine ProgId and gives null
 * when that key is absent.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using COMASMReg;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    /// <summary>
    /// These tests share Mono's registry, so they stay in one class and never run at once.
    /// </summary>
    public class COMASMRegTests
    {
        // COMASMReg's own build folder, of the same configuration as this one.
        private static readonly string ProgramFolder = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
            "../../../../COMASMReg/bin", new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Parent.Name, "net48"));

        /// <summary>
        /// A log written by an install holds these three lines directly before the three
        /// registration lines.
        /// </summary>
        private static readonly string[] UnregistrationLines =
        {
            "DBEngineInternal.dll: Unregistration Start...", "DBEngineInternal.dll: Unregistration Sucessfull", "OK"
        };

        private static readonly string[] RegistrationLines =
        {
            "DBEngineInternal.dll: Registration Start...", "DBEngineInternal.dll: Registration Sucessfull", "OK"
        };

        private static string Run(string arguments)
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", "COMASMReg.exe " + arguments);
            start.WorkingDirectory = ProgramFolder;
            start.UseShellExecute = false;
            start.RedirectStandardInput = true;
            start.RedirectStandardOutput = true;
            using (Process process = Process.Start(start))
            {
                // One character, then end of stream, gives any read of standard input something to
                // return instead of waiting.
                process.StandardInput.Write("x");
                process.StandardInput.Close();
                // All output is read before WaitForExit, so a full output pipe cannot stall the
                // child while the test waits for it.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                // A nonzero exit code fails the calling test here, so callers only handle the
                // returned text.
                Assert.Equal(0, process.ExitCode);
                return output;
            }
        }

        private static string[] Lines(string text)
        {
            // Empty entries are kept, so text ending in a newline yields a final "" element, and
            // the expected arrays include it.
            return text.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
        }

        private static string RegisteredClsid()
        {
            using (RegistryKey key = Registry.ClassesRoot.OpenSubKey("GalvavanDBEngine.DBEngine\\CLSID"))
                return key == null ? null : (string)key.GetValue("");
        }

        private static string NewLog()
        {
            return Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        }

        [Fact]
        public void FileSwitchAppendsTheStepsAndRegisters()
        {
            string log = NewLog();
            // With a log file named, nothing goes to standard output.
            Assert.Equal("", Run("/file:" + log));
            // Expected is 9 elements: the path line with a trailing slash, a blank line, the six
            // step lines, and the final "" left by the closing newline.
            string[] expected = new[] { "AsseblyPath: " + ProgramFolder + "/", "" }
                .Concat(UnregistrationLines).Concat(RegistrationLines).Concat(new[] { "" }).ToArray();
            Assert.Equal(expected, Lines(File.ReadAllText(log)));
            Assert.Equal("{D6D071CE-ADE5-4D9E-B066-2EF597DA4BDB}", RegisteredClsid());

            // The second run, with a dash and upper-case switch, must append. The result is the
            // first 8 lines followed by all 9 again, 17 in all.
            Run("-FILE:" + log);
            Assert.Equal(expected.Take(expected.Length - 1).Concat(expected).ToArray(), Lines(File.ReadAllText(log)));
            File.Delete(log);
        }

        [Fact]
        public void UninstallOnlyUnregisters()
        {
            // No arguments means a plain install, which must leave the ProgId registered.
            Assert.Equal("", Run(""));
            Assert.NotNull(RegisteredClsid());

            string log = NewLog();
            Run("/u /file:" + log);
            string[] lines = Lines(File.ReadAllText(log));
            // The first two entries are the path line and the blank line.
            Assert.Equal(UnregistrationLines.Concat(new[] { "" }), lines.Skip(2));
            Assert.Null(RegisteredClsid());
            File.Delete(log);
        }

        [Fact]
        public void ConsoleAndHelpPrint()
        {
            string[] lines = Lines(Run("/C"));
            // With /C the same header and the six step lines go to the console.
            Assert.Equal(UnregistrationLines.Concat(RegistrationLines), lines.Skip(2).Take(6));

            Assert.StartsWith("COMASMReg Help", Run("-help"));
        }

        [Fact]
        public void ToolDialogInstallsAndShowsTheSteps()
        {
            // Main is reached by reflection because Program and its Main are not public.
            MethodInfo main = typeof(COMASMRegister).Assembly.GetType("COMASMReg.Program")
                .GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
            Thread thread = new Thread(() => main.Invoke(null, new object[] { new[] { "/t" } }));
            // Windows Forms needs a single-threaded apartment on the thread that runs its message
            // loop.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();

            Form form = null;
            // Polls up to 200 times at 50 ms, about 10 seconds, until the form exists and has a
            // handle, since Invoke needs one.
            for (int i = 0; i < 200 && (form == null || !form.IsHandleCreated); i++)
            {
                Thread.Sleep(50);
                form = Application.OpenForms.OfType<MainForm>().FirstOrDefault();
            }
            Assert.NotNull(form);

            // The click and the text read run on the form's own thread through Invoke.
            string text = (string)form.Invoke(new Func<string>(() =>
            {
                form.Controls.OfType<Button>().Single(b => b.Text == "Install").PerformClick();
                return form.Controls.OfType<TextBox>().Single().Text;
            }));
            form.Invoke(new Action(form.Close));
            // Closing the form must let Main return, and Join allows 10 seconds for that.
            Assert.True(thread.Join(10000));

            // Run inside the test process, the reported path is the test's own base directory.
            Assert.StartsWith("AsseblyPath: " + AppDomain.CurrentDomain.BaseDirectory, text);
            Assert.Contains(string.Join(Environment.NewLine, UnregistrationLines.Concat(RegistrationLines)), text);
            Assert.NotNull(RegisteredClsid());
        }

        [Fact]
        public void MissingLibraryFailsWithTheExceptionMessage()
        {
            // The empty folder makes loading DBEngineInternal.dll fail.
            string empty = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(empty);
            COMASMRegister register = new COMASMRegister();
            register.AssemblyPath = empty;
            string events = "";
            register.OnRegistrationStart += (sender, e) => events += "Start:" + e.ResultText + ";";
            register.OnRegistrationSucessfull += (sender, e) => events += "OK;";
            register.OnRegistrationFail += (sender, e) => events += "Fail:" + e.ResultText;

            // The expected events are Start with empty ResultText, then Fail carrying the same
            // message that loading the missing file throws, and no success event.
            Assert.False(register.RegisterDBEngineInternal());
            string message = Assert.ThrowsAny<Exception>(() => Assembly.LoadFile(Path.Combine(empty, "DBEngineInternal.dll"))).Message;
            Assert.Equal("Start:;Fail:" + message, events);
            Directory.Delete(empty);
        }
    }
}
