// The host's part: runs a task file through the network plugin's runtime, step by step.
using System;
using System.Linq;
using System.Xml.Linq;
using BelveNex.Plugins.Network.Runtime;
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.Types;

namespace RunTask
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Exactly one argument, the task file path, is accepted. Anything else prints the
            // usage and returns 2, which keeps it apart from the 1 used when a step fails.
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: RunTask TASK.xml");
                return 2;
            }

            NetworkPluginRuntime runtime = new NetworkPluginRuntime();
            // Log lines reach standard output as the runtime writes them, so progress shows while
            // steps run.
            runtime.LogWritten += line => Console.WriteLine(line);
            Console.CancelKeyPress += (sender, e) =>
            {
                // Setting e.Cancel keeps the process alive on Ctrl+C. The runtime is asked to
                // abort instead, so the variables and datasets below are still printed.
                e.Cancel = true;
                runtime.IsAborting = true;
            };

            int exitCode = 0;
            try
            {
                // Each child element of the root is one step, run in document order. The first
                // exception ends the loop, so the remaining steps do not run.
                foreach (XElement step in XDocument.Load(args[0]).Root.Elements())
                    runtime.Execute(step);
            }
            catch (ActivityException e)
            {
                // ActivityException carries a code shown before the message. It must be caught
                // before the general Exception handler below, or that handler would take it.
                Console.WriteLine("Error {0}: {1}", e.Code, e.Message);
                exitCode = 1;
            }
            catch (Exception e)
            {
                Console.WriteLine("Error: {0}", e.Message);
                exitCode = 1;
            }

            // Variables and datasets are printed whether or not a step failed, so partial results
            // stay visible.
            foreach (var variable in runtime.Variables)
                Console.WriteLine("{0} = {1}", variable.Key, variable.Value);
            foreach (var dataset in runtime.Datasets)
                Print(dataset.Key, dataset.Value);
            return exitCode;
        }

        private static void Print(string name, DataSet data)
        {
            // The header line is the dataset name and its column names joined by " | ". Each row
            // below is indented by two spaces, and Convert.ToString turns a null value into an
            // empty string.
            Console.WriteLine("{0}: {1}", name, string.Join(" | ", data.Columns));
            foreach (object[] row in data.Rows)
                Console.WriteLine("  " + string.Join(" | ", row.Select(v => Convert.ToString(v))));
        }
    }
}
