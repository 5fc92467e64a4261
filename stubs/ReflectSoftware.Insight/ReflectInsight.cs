// Stand-in for the ReflectInsight library, which is not served here: it holds only the members
// that src/Logger.cs calls, and writes each message to standard output instead of the viewer,
// as "[<kind>] <category>: <text>" with its detail lines indented below it.
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using ReflectSoftware.Insight.Common;

namespace ReflectSoftware.Insight.Common
{
    public enum Checkmark
    {
        Green,
    }
}

namespace ReflectSoftware.Insight
{
    public static class RILogManager
    {
        /// <summary>
        /// Each call hands out a new instance on the default category, so a category that one
        /// caller sets is not seen here.
        /// </summary>
        public static ReflectInsight Default => new ReflectInsight();
    }

    public class ReflectInsight
    {
        public string Category { get; set; } = "Default";

        private void Send(string kind, string message, object[] args, params object[] details)
        {
            // A message sent with no args goes out unchanged, braces and all.
            string text = (args == null || args.Length == 0) ? message : string.Format(message, args);
            Console.WriteLine("[{0}] {1}: {2}", kind, Category, text);
            foreach (object detail in details)
                Console.WriteLine("    {0}", detail);
        }

        public void SendException(Exception ex)
        {
            string trace = ex.StackTrace ?? "";
            Send("Exception", "{0}: {1}", new object[] { ex.GetType().FullName, ex.Message },
                trace.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
        }

        public void SendError(string message, params object[] args) { Send("Error", message, args); }

        public void SendWarning(string message, params object[] args) { Send("Warning", message, args); }

        public void SendInformation(string message, params object[] args) { Send("Information", message, args); }

        public void SendComment(string message, params object[] args) { Send("Comment", message, args); }

        public void SendVerbose(string message, params object[] args) { Send("Verbose", message, args); }

        public void SendDebug(string message, params object[] args) { Send("Debug", message, args); }

        public void SendMessage(string message, params object[] args) { Send("Message", message, args); }

        public void SendStart(string message, params object[] args) { Send("Start", message, args); }

        public void SendStop(string message, params object[] args) { Send("Stop", message, args); }

        public void SendCheckmark(string message, Checkmark checkmark, params object[] args)
        {
            Send("Checkmark " + checkmark, message, args);
        }

        public void EnterMethod(string message, params object[] args) { Send("EnterMethod", message, args); }

        public void ExitMethod(string message, params object[] args) { Send("ExitMethod", message, args); }

        public void EnterMethod(MethodBase currentMethod, bool fullName) { Send("EnterMethod", MethodName(currentMethod, fullName), null); }

        public void ExitMethod(MethodBase currentMethod, bool fullName) { Send("ExitMethod", MethodName(currentMethod, fullName), null); }

        private static string MethodName(MethodBase method, bool fullName)
        {
            return fullName ? method.DeclaringType.FullName + "." + method.Name : method.Name;
        }

        public void SendSystemInformation()
        {
            Send("SystemInformation", "System Information", null,
                "OS Version: " + Environment.OSVersion,
                "Machine Name: " + Environment.MachineName,
                "Processor Count: " + Environment.ProcessorCount,
                "CLR Version: " + Environment.Version);
        }

        public void SendAppDomainInformation()
        {
            AppDomain domain = AppDomain.CurrentDomain;
            Send("AppDomainInformation", "AppDomain Information", null,
                "Friendly Name: " + domain.FriendlyName,
                "Base Directory: " + domain.BaseDirectory,
                "Configuration File: " + domain.SetupInformation.ConfigurationFile);
        }

        public void SendLoadedAssemblies(string title, params object[] args)
        {
            Send("LoadedAssemblies", title, args, AppDomain.CurrentDomain.GetAssemblies().Select(a => a.FullName).ToArray());
        }

        public void SendLoadedProcesses(string title, params object[] args)
        {
            Send("LoadedProcesses", title, args, Process.GetProcesses().Select(p => p.ProcessName + " (" + p.Id + ")").ToArray());
        }

        public void SendProcessInformation()
        {
            Process process = Process.GetCurrentProcess();
            Send("ProcessInformation", "Process Information", null,
                "Id: " + process.Id,
                "Name: " + process.ProcessName,
                "Start Time: " + process.StartTime,
                "Working Set: " + process.WorkingSet64,
                "Threads: " + process.Threads.Count);
        }

        public void SendMemoryStatus(string title, params object[] args)
        {
            Send("MemoryStatus", title, args,
                "GC Total Memory: " + GC.GetTotalMemory(false),
                "Working Set: " + Process.GetCurrentProcess().WorkingSet64);
        }

        public void SendTimestamp()
        {
            Send("Timestamp", DateTime.Now.ToString("o"), null);
        }
    }
}
