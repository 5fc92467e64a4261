/*
 * Tests Logger's static methods by capturing the console lines that the ReflectInsight stub writes
 * as "[kind] category: text". Capture resets the category, redirects Console.Out, runs the calls
 * and restores the console. Each test then compares the captured lines with the kind, category and
 * text it expects. Which kinds appear at all follows the level noted below.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

namespace FASTER.Application.Common.Tests
{
    // LoggerLevel is 961 in App.config: Warning, Bug, Internal, RegressionTest and Status set.
    // The tests share Console.Out, so they stay in one class and do not run in parallel.
    public class LoggerTests
    {
        /// <summary>
        /// The category is reset before output is redirected, so a category left by another test
        /// cannot leak in. The finally block puts Console.Out back even when the action throws.
        /// RemoveEmptyEntries drops the empty piece after the last newline.
        /// </summary>
        private static string[] Capture(Action action)
        {
            TextWriter original = Console.Out;
            StringWriter writer = new StringWriter();
            Logger.ResetCatagory();
            Console.SetOut(writer);
            try { action(); }
            finally { Console.SetOut(original); }
            return writer.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
        }

        [Fact]
        public void ErrorsGoOutWhateverTheLevel()
        {
            string[] lines = Capture(() =>
            {
                Logger.Error("Plain {text} kept");
                Logger.Error("Order {0} failed", 7);
                Logger.Error(new InvalidOperationException("boom"));
            });

            // A message with no arguments keeps its braces, while one with arguments is formatted.
            Assert.Equal("[Error] Default: Plain {text} kept", lines[0]);
            Assert.Equal("[Error] Default: Order 7 failed", lines[1]);
            // The exception was never thrown, so it has no stack trace, and the stub adds no
            // detail lines after it.
            Assert.Equal("[Exception] Default: System.InvalidOperationException: boom", lines[2]);
        }

        [Fact]
        public void ErrorWithContextSendsTheUrlThenTheException()
        {
            HttpContext context = new HttpContext(new HttpRequest("", "http://localhost/orders?id=7", "id=7"), new HttpResponse(new StringWriter()));
            string[] lines = Capture(() => Logger.Error(new ArgumentException("bad"), context));

            // The request URL comes out first, as an Error, and the exception follows.
            Assert.Equal("[Error] Default: Requesting URL: http://localhost/orders?id=7", lines[0]);
            Assert.Equal("[Exception] Default: System.ArgumentException: bad", lines[1]);
        }

        /// <summary>
        /// Two nested named methods give two stack frames whose order the test can check, innermost
        /// first.
        /// </summary>
        private static void Throw() { ThrowInner(); }

        private static void ThrowInner() { throw new InvalidOperationException("outer[{0}]", new ArgumentException("inner")); }

        [Fact]
        public void WarningExceptionSendsSourceLevelsAndEachFrame()
        {
            Exception thrown = Assert.Throws<InvalidOperationException>(() => Throw());
            string[] lines = Capture(() => Logger.Warning(thrown));

            // Source is expected to be the throwing assembly's name, "Tests".
            Assert.Equal("[Warning] Default: Source: Tests", lines[0]);
            Assert.Equal("[Warning] Default: Exception level[0]: outer", lines[1]);
            Assert.Equal("[Warning] Default: Exception level[1]: inner", lines[2]);
            // Frames are numbered from 0, starting at ThrowInner, where the exception was raised.
            Assert.Matches(@"^\[Warning\] Default: Stack Trace\[0\]: .*\.ThrowInner \(\)", lines[3]);
            Assert.Matches(@"^\[Warning\] Default: Stack Trace\[1\]: .*\.Throw \(\)", lines[4]);

            // An exception that was never thrown is expected to give an empty Source, one level
            // and no stack frames.
            lines = Capture(() => Logger.Warning(new Exception("never thrown")));
            Assert.Equal(new[] { "[Warning] Default: Source: ", "[Warning] Default: Exception level[0]: never thrown" }, lines);
        }

        [Fact]
        public void OnlyKindsWithTheirBitSetGoOut()
        {
            string[] lines = Capture(() =>
            {
                Logger.Info("info");
                Logger.Comment("comment");
                Logger.Verbose("verbose");
                Logger.Warning("warning {0}", 1);
                Logger.Status("status {0}", 2);
                Logger.RegressionTest("check {0}", 3);
            });

            // Info, Comment and Verbose print nothing at this level. Status goes out as a Message,
            // and RegressionTest as a green checkmark.
            Assert.Equal(new[] { "[Warning] Default: warning 1", "[Message] Default: status 2", "[Checkmark Green] Default: check 3" }, lines);
            Assert.False(Logger.IsLoggerLevelSetForVerbose());
        }

        [Fact]
        public void TimedBugReportsWholeMillisecondsSinceStart()
        {
            // Start is 1500 ms in the past, so the elapsed time is at least 1500. The upper bound
            // of 60000 leaves room for a slow run.
            DateTime start = DateTime.Now.AddMilliseconds(-1500);
            string[] lines = Capture(() => Logger.Bug(start, "{0} items", 3));

            // The pattern only allows digits, so the elapsed time must be printed as whole
            // milliseconds.
            Match match = Regex.Match(Assert.Single(lines), @"^\[Debug\] Default: \((\d+) ms\):3 items$");
            Assert.True(match.Success, lines[0]);
            Assert.InRange(long.Parse(match.Groups[1].Value), 1500, 60000);
        }

        [Fact]
        public void InternalTracingSendsStartStopAndMethods()
        {
            // This is taken outside the lambda, because inside it GetCurrentMethod would return
            // the lambda's own method, not the test's.
            MethodBase current = MethodBase.GetCurrentMethod();
            string[] lines = Capture(() =>
            {
                Logger.Start("run {0}", 1);
                Logger.EnterMethod("load {0}", 2);
                Logger.EnterMethod(current);
                Logger.ExitMethod(current);
                Logger.ExitMethod("load {0}", 2);
                Logger.Stop("run {0}", 1);
            });

            // The MethodBase overloads are expected to print the declaring type's full name, a dot
            // and the method name.
            string method = typeof(LoggerTests).FullName + ".InternalTracingSendsStartStopAndMethods";
            Assert.Equal(new[] { "[Start] Default: run 1", "[EnterMethod] Default: load 2", "[EnterMethod] Default: " + method,
                "[ExitMethod] Default: " + method, "[ExitMethod] Default: load 2", "[Stop] Default: run 1" }, lines);
        }

        [Fact]
        public void DiagnosticsSendsRealEntriesBetweenEnterAndExit()
        {
            string[] lines = Capture(() => Logger.Diagnostics("check {0}", 5));

            // Only the enter and exit lines have fixed positions. The entries between them depend
            // on the machine, so they are only checked for presence.
            Assert.Equal("[EnterMethod] Default: Diagnostic Information - Enter", lines[0]);
            Assert.Equal("[ExitMethod] Default: Diagnostic Information - Exit", lines[lines.Length - 1]);
            Assert.Contains("[LoadedAssemblies] Default: Loaded Assemblies - check 5", lines);
            Assert.Contains("[LoadedProcesses] Default: Loaded Processes - check 5", lines);
            Assert.Contains("[MemoryStatus] Default: Memory Status - check 5", lines);
            // Assembly names are indented detail lines, and this test assembly must be among them.
            Assert.Contains("    " + typeof(LoggerTests).Assembly.FullName, lines);
            string thisProcess = "(" + System.Diagnostics.Process.GetCurrentProcess().Id + ")";
            // A process line ends with "(id)", so the current process is found by its id.
            Assert.Contains(lines, l => l.EndsWith(thisProcess));
        }

        [Fact]
        public void CategoryIsSetAndReset()
        {
            string[] lines = Capture(() =>
            {
                Logger.Category = "Orders";
                Logger.Error("set");
                Logger.ResetCatagory();
                Logger.Error("reset");
            });

            // The category applies to each following message until ResetCatagory restores
            // "Default".
            Assert.Equal(new[] { "[Error] Orders: set", "[Error] Default: reset" }, lines);
        }
    }
}
