/*
 * Runs the RTX64Config command-line program in-process through Program.Main, captures its console
 * output and exit code, and checks the result. A sample BCD store is supplied through the
 * BCDSTORE_FILE variable, which is set in the constructor and cleared in Dispose. The tests cover
 * listing boot entries, showing an object tree, argument parsing, help, logging to a file, and the
 * elevated relaunch path that writes its output to a file instead of the console. Several tests
 * touch process-wide state: the console writer, the environment variable, the log file and static
 * ArgumentProcessor flags.
 */
using System;
using System.IO;
using RTX64Config;
using Xunit;

namespace Tests
{
    public class RTX64ConfigTests : IDisposable
    {
        /// <summary>
        /// The sample store is read from the test assembly's directory, so it must be copied to the
        /// build output.
        /// </summary>
        private static readonly string SampleStore = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SampleBcdStore.txt");

        public RTX64ConfigTests()
        {
            // Each test gets this setting; one test overrides it with an empty store, and Dispose
            // clears it so the override does not leak into later tests.
            Environment.SetEnvironmentVariable("BCDSTORE_FILE", SampleStore);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("BCDSTORE_FILE", null);
        }

        /// <summary>
        /// Console.Out is swapped for a StringWriter so everything Main prints is captured. The
        /// tuple is built while the redirect is still active, and the finally block restores the
        /// original writer even if Main throws.
        /// </summary>
        private static (int exitCode, string output) Run(params string[] args)
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                return (Program.Main(args), output.ToString());
            }
            finally
            {
                Console.SetOut(console);
            }
        }

        [Fact]
        public void BootListShowsEntriesInDisplayOrderWithLoaderSettings()
        {
            var (exitCode, output) = Run("/BootConfiguration");

            Assert.Equal(0, exitCode);
            // Appending the newline makes this match the bare "Windows 10" entry rather than the
            // start of the longer title. Comparing the two positions then checks display order.
            int first = output.IndexOf("Windows 10" + Environment.NewLine);
            int second = output.IndexOf("Windows 10 with the real-time subsystem");
            Assert.True(first >= 0 && second > first, output);
            Assert.Contains("SystemRoot           \\Windows", output);
            Assert.Contains("NumberOfProcessors   2", output);
        }

        [Fact]
        public void ObjectTreeIsShownForAnAlias()
        {
            var (exitCode, output) = Run("-bootconfiguration", "{bootmgr}");

            Assert.Equal(0, exitCode);
            // Output starts with the boot manager object the alias resolves to, followed by its
            // id.
            Assert.StartsWith("Windows Boot Manager [Id = {9dea862c-5cdd-4e70-acc1-f32b344d4795}]", output);
            Assert.Contains("BcdLibraryObjectList_InheritedObjects = {{globalsettings}}", output);
            // The three-space indents check that an object listed inside DisplayOrder is printed
            // one level deeper than the list element that names it.
            Assert.Contains("   BcdBootMgrObjectList_DisplayOrder" + Environment.NewLine + "   {" + Environment.NewLine + "      Windows 10 [Id =", output);
            Assert.Contains("DeviceType = \"PartitionDevice\"", output);
        }

        [Fact]
        public void ElementsAreNamedByTheirObjectsApplicationAndValuesByTheirType()
        {
            var (_, output) = Run("/BootConfiguration", "{3f1d6a52-8e11-4b7a-9c55-2d0e6f7a1b02}");

            Assert.Contains("BcdOSLoaderObject_AssociatedResumeObject = ", output);
            // Elements are named after the object's application type, so an OS loader object shows
            // loader names and not boot manager names.
            Assert.DoesNotContain("BcdBootMgrObject_DefaultObject", output);
            Assert.Contains("BcdOSLoaderInteger_NxPolicy = \"OptOut\"", output);
            // 4294967296 is 2^32, one more than the largest 32-bit unsigned value, so this checks
            // that the integer is printed in full.
            Assert.Contains("BcdLibraryInteger_TruncatePhysicalMemory = \"4294967296\"", output);
            Assert.Contains("BcdOSLoaderInteger_BootMenuPolicy = \"0\"", output);
        }

        [Fact]
        public void UnknownObjectIsAnError()
        {
            var (exitCode, output) = Run("/BootConfiguration", "{00000000-0000-0000-0000-000000000000}");

            Assert.Equal(1, exitCode);
            Assert.Contains("Error executing /BootConfiguration", output);
        }

        [Fact]
        public void StoreWithoutBootManagerFails()
        {
            // GetTempFileName creates an empty file, so the store contains no boot manager.
            Environment.SetEnvironmentVariable("BCDSTORE_FILE", Path.GetTempFileName());

            var (exitCode, output) = Run("/BootConfiguration");

            Assert.Equal(1, exitCode);
            Assert.Contains("Failed to get the boot configurations!", output);
            Assert.Contains("Failed to get boot manager!", output);
        }

        [Fact]
        public void LogWritesTheOtherCommandsIntoOneFile()
        {
            // The log is deleted first so the later read proves that this run wrote it.
            File.Delete(Commands.LogFilePath);

            var (exitCode, output) = Run("/log");

            Assert.Equal(0, exitCode);
            Assert.Contains(Commands.LogFilePath, output);
            string log = File.ReadAllText(Commands.LogFilePath);
            Assert.Contains("/BootConfiguration", log);
            Assert.Contains("Windows 10 with the real-time subsystem", log);
            // The log holds the other commands' output but not an entry for /Log itself.
            Assert.DoesNotContain("/Log", log);
        }

        [Fact]
        public void HelpBeforeOrAfterACommandExplainsIt()
        {
            // Help is given in both positions and in both spellings. Either way the command is
            // explained instead of being run.
            foreach (string[] args in new[] { new[] { "/?", "/BootConfiguration" }, new[] { "/BootConfiguration", "-help" } })
            {
                var (exitCode, output) = Run(args);

                Assert.Equal(0, exitCode);
                Assert.Contains("Shows the boot entries", output);
                Assert.DoesNotContain("Windows 10", output);
            }
        }

        [Fact]
        public void NoArgumentListsTheValidArguments()
        {
            var (exitCode, output) = Run();

            Assert.Equal(1, exitCode);
            Assert.Contains("Valid arguments:", output);
            // The usage list puts /Log ahead of /BootConfiguration.
            Assert.True(output.IndexOf("/Log") < output.IndexOf("/BootConfiguration"), "ordered by group");
        }

        [Fact]
        public void UnknownArgumentStopsParsing()
        {
            File.Delete(Commands.LogFilePath);

            var (exitCode, output) = Run("/bogus", "/log");

            Assert.Equal(1, exitCode);
            Assert.Contains("Invalid argument: /bogus", output);
            // The missing log file shows that /log, placed after the invalid argument, was never
            // executed.
            Assert.False(File.Exists(Commands.LogFilePath));
        }

        [Fact]
        public void WordDoesNotMatchASwitchCommand()
        {
            // A word without a switch prefix is rejected even when it matches a command name.
            var (exitCode, output) = Run("BootConfiguration");

            Assert.Equal(1, exitCode);
            Assert.Contains("Invalid argument: BootConfiguration", output);
        }

        [Fact]
        public void DontElevateEndsTheCommandsParameters()
        {
            var (exitCode, output) = Run("/BootConfiguration", "/DontElevate");

            Assert.Equal(0, exitCode);
            Assert.Contains("NxPolicy", output);
            // /DontElevate is taken as its own switch rather than as a parameter of
            // /BootConfiguration. AllowElevation is static, so its value outlives this test.
            Assert.False(ArgumentProcessor.AllowElevation);
        }

        [Fact]
        public void ElevatedRunWritesItsOutputForTheCaller()
        {
            File.Delete("RTX64ConfigElevatedOutput.txt");
            try
            {
                // With LaunchedFromNonAdmin as the first argument, Main writes nothing to the
                // console and puts its output in RTX64ConfigElevatedOutput.txt in the current
                // directory.
                var (exitCode, output) = Run(Program.LaunchedFromNonAdmin, "/BootConfiguration");

                Assert.Equal(0, exitCode);
                Assert.Equal(string.Empty, output);
                Assert.Contains("Windows 10 with the real-time subsystem", File.ReadAllText("RTX64ConfigElevatedOutput.txt"));

                // A failing command's error replaces the earlier output instead of being lost.
                (exitCode, output) = Run(Program.LaunchedFromNonAdmin, "/BootConfiguration", "{00000000-0000-0000-0000-000000000000}");

                Assert.Equal(1, exitCode);
                Assert.Equal(string.Empty, output);
                string written = File.ReadAllText("RTX64ConfigElevatedOutput.txt");
                Assert.Contains("Error executing /BootConfiguration", written);
                // The file is rewritten on each run, so the earlier boot entry text is gone.
                Assert.DoesNotContain("Windows 10", written);
            }
            finally
            {
                // RelaunchedAsAdministrator is static and is reset here so later tests do not run
                // as a relaunch.
                ArgumentProcessor.RelaunchedAsAdministrator = false;
                File.Delete("RTX64ConfigElevatedOutput.txt");
            }
        }
    }
}
