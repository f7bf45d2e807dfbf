/*
 * Tests the CleanIni program end to end by starting the built CleanIni.dll through dotnet in a
 * child process, then checking its exit code, console output and files. Each test instance gets
 * its own temporary folder from the field initializer, and Dispose deletes it with its contents.
 * The expected Cleaned text shows the rules checked: sections merged case-insensitively under
 * their first spelling, comment and whitespace-only lines dropped, lines trimmed, and each section
 * followed by a blank line.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Inf.Optimization.Tests
{
    public class CleanIniTests : IDisposable
    {
        const string Input =
            "; preamble comment\n[Version]\nSignature=\"$Windows NT$\"\n\n[Strings]\nDiskName = \"Disk 1\"\n" +
            "[version]\n  Class=Net  \n \t \n[strings]\nVendor=\"Acme\"\n[Manufacturer]\n%Vendor%=Models\n";

        /// <summary>
        /// The trailing empty string makes the text end with a newline after the last section's
        /// blank line.
        /// </summary>
        static readonly string Cleaned = string.Join(Environment.NewLine,
            "[Version]", "Signature=\"$Windows NT$\"", "Class=Net", "",
            "[Strings]", "DiskName = \"Disk 1\"", "Vendor=\"Acme\"", "",
            "[Manufacturer]", "%Vendor%=Models", "", "");

        readonly string folder = Directory.CreateTempSubdirectory("CleanIni").FullName;

        public void Dispose() => Directory.Delete(folder, true);

        // Starts the built program as its users do, with standard input redirected.
        static (int ExitCode, string Output) Run(params string[] args)
        {
            var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "CleanIni.dll"));
            foreach (string arg in args) start.ArgumentList.Add(arg);
            using var process = Process.Start(start);
            // Output is read to the end before WaitForExit, so a full pipe cannot stall the child
            // while the parent waits.
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return (process.ExitCode, output);
        }

        string WriteInput()
        {
            string path = Path.Combine(folder, "in.inf");
            File.WriteAllText(path, Input);
            return path;
        }

        [Fact]
        public void NoArgumentPrintsUsage()
        {
            Assert.Contains("CleanIni <input file> [<output file>]", Run().Output);
        }

        [Fact]
        public void TwoArgumentsWriteCleanedTextToOutput()
        {
            string input = WriteInput(), output = Path.Combine(folder, "out.inf");
            var result = Run(input, output);
            Assert.Equal(0, result.ExitCode);
            Assert.Equal(Cleaned, File.ReadAllText(output));
            // With an output path given, the input file must stay unchanged.
            Assert.Equal(Input, File.ReadAllText(input));
            // Input has five section headers but only three names once case is ignored: Version,
            // Strings and Manufacturer.
            Assert.Contains(" Sections: 5.", result.Output);
            Assert.Contains(" Unique sections: 3.", result.Output);
        }

        [Fact]
        public void OneArgumentRewritesInputInPlace()
        {
            string input = WriteInput();
            Assert.Equal(0, Run(input).ExitCode);
            Assert.Equal(Cleaned, File.ReadAllText(input));
        }

        [Fact]
        public void CheckedMistakesEndWithMinusOne()
        {
            string missing = Path.Combine(folder, "missing.inf"), output = Path.Combine(folder, "out.inf");
            // 255 is -1 reduced to its low eight bits, as Unix-like systems report exit codes.
            Assert.Equal(255, Run(missing, output).ExitCode);
            Assert.False(File.Exists(output));
            // The folder "no" does not exist, so writing the output must fail.
            Assert.Equal(255, Run(WriteInput(), Path.Combine(folder, "no", "out.inf")).ExitCode);
        }
    }
}
