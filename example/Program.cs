/*
 * Runs a plug-in's export or import from the command line through MEF. Main builds a container
 * from the assemblies in the program's folder and picks a job from the arguments. Export turns
 * each line of a tab-separated file into a dictionary of named values and hands it to a writer
 * made by the export's factory. Import calls the import function and prints each returned
 * dictionary. Both jobs use Find, whose InvalidOperationException on no match or several matches
 * becomes exit code 1. Bad arguments give 2.
 */
using Nonlinear.Extensibility;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Globalization;
using System.IO;
using System.Linq;

namespace HostExample
{
	/// <summary>
	/// Does the host application's part: finds the plug-in's jobs through MEF in this program's
	/// folder and runs the export or the import.
	/// </summary>
	public static class Program
	{
		[STAThread]
		public static int Main(string[] args)
		{
			// Only assemblies in the executable's own folder are scanned, so the plug-in is found
			// only when it sits beside the host.
			using (DirectoryCatalog catalog = new DirectoryCatalog(AppDomain.CurrentDomain.BaseDirectory))
			{
				using (CompositionContainer container = new CompositionContainer(catalog))
				{
					try
					{
						// "export" takes exactly one more argument, the traces path, and "import"
						// takes none. Any other shape falls through to the usage message.
						if (args.Length == 2 && args[0] == "export")
						{
							Program.Export(container, args[1]);
							return 0;
						}
						if (args.Length == 1 && args[0] == "import")
						{
							Program.Import(container);
							return 0;
						}
					}
					catch (InvalidOperationException exception)
					{
						// Only InvalidOperationException is reported here. Parse or file errors
						// from Export propagate out of Main.
						Console.Error.WriteLine(exception.Message);
						return 1;
					}
				}
			}
			Console.Error.WriteLine("Usage: HostExample.exe export TRACES | HostExample.exe import");
			return 2;
		}

		/// <summary>
		/// Writes each trace of the tab-separated file to the plug-in's exporter.
		/// </summary>
		private static void Export(CompositionContainer container, string tracesPath)
		{
			// The export's value is a factory. Calling it gives a new writer, which the using
			// block disposes after the flush.
			Func<IExtensibilityDataWriter> createExporter = Program.Find<Func<IExtensibilityDataWriter>>(container, "Nonlinear.Rothbury.Lcms.MsmsExportMethod2", "SequestMs2Export").Value;
			int count = 0;
			using (IExtensibilityDataWriter writer = createExporter())
			{
				foreach (string line in File.ReadLines(tracesPath))
				{
					// A line needs at least seven fields: run, scan, m/z, charge, retention time
					// in minutes, and then masses and intensities separated by spaces. For
					// example, a retention time of 12.5 becomes a TimeSpan of 12.5 minutes. Fewer
					// fields throw IndexOutOfRangeException.
					string[] fields = line.Split(new char[] { '\t' });
					writer.Write(new Dictionary<string, object>()
					{
						{ "runName", fields[0] },
						{ "scanNumber", int.Parse(fields[1], CultureInfo.InvariantCulture) },
						{ "mz", double.Parse(fields[2], CultureInfo.InvariantCulture) },
						{ "z", int.Parse(fields[3], CultureInfo.InvariantCulture) },
						{ "sampleRetentionTime", TimeSpan.FromMinutes(double.Parse(fields[4], CultureInfo.InvariantCulture)) },
						{ "masses", Program.Numbers(fields[5]) },
						{ "intensities", Program.Numbers(fields[6]) }
					});
					count++;
				}
				writer.Flush();
			}
			Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "Wrote {0} traces.", count));
		}

		/// <summary>
		/// Prints each hit that the plug-in's import returns, one line a hit.
		/// </summary>
		private static void Import(CompositionContainer container)
		{
			Lazy<Func<IEnumerable<IDictionary<string, object>>>, IDictionary<string, object>> import = Program.Find<Func<IEnumerable<IDictionary<string, object>>>>(container, "Nonlinear.Rothbury.Lcms.ProteinIdImportMethod2", "SequestSqtImport");
			Console.WriteLine(import.Metadata["Title"]);
			// Invoking the function runs the import. A null result means the import was cancelled,
			// not that it found no hits.
			IEnumerable<IDictionary<string, object>> hits = import.Value();
			if (hits == null)
			{
				Console.WriteLine("Import was cancelled.");
				return;
			}
			foreach (IDictionary<string, object> hit in hits)
			{
				// Each hit becomes one line of key=value pairs, such as "score=3.21;
				// modificationPositions=3,7".
				Console.WriteLine(string.Join("; ", from p in hit select string.Format(CultureInfo.InvariantCulture, "{0}={1}", p.Key, Program.Text(p.Value))));
			}
		}

		/// <summary>
		/// Filters the exports of a contract by their Identifier metadata. Single throws
		/// InvalidOperationException unless exactly one matches. A missing Identifier key throws
		/// KeyNotFoundException instead.
		/// </summary>
		private static Lazy<T, IDictionary<string, object>> Find<T>(CompositionContainer container, string contractName, string identifier)
		{
			return container.GetExports<T, IDictionary<string, object>>(contractName).Single((Lazy<T, IDictionary<string, object>> e) => identifier.Equals(e.Metadata["Identifier"]));
		}

		private static double[] Numbers(string text)
		{
			// Empty entries are dropped, so "100.04  175.119" gives two values and an empty field
			// gives an empty array.
			return (from s in text.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries) select double.Parse(s, CultureInfo.InvariantCulture)).ToArray<double>();
		}

		/// <summary>
		/// A value in the invariant culture, with an array's items joined by commas.
		/// </summary>
		private static string Text(object value)
		{
			// A string is enumerable but is printed whole. Other sequences recurse, so int[] {3,
			// 7} prints as "3,7", and null prints as an empty string.
			IEnumerable items = value as IEnumerable;
			if (items == null || value is string)
			{
				return string.Format(CultureInfo.InvariantCulture, "{0}", value);
			}
			return string.Join(",", from object item in items select Program.Text(item));
		}
	}
}
