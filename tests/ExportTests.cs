/*
 * Tests the exporter, which writes one .ms2 file per run into a folder. The first test checks the
 * header lines, the case-insensitive grouping of runs and the rounded numbers. The second checks
 * that a file which cannot be created fails only the first trace of its run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace SequestSqtMsmsImportExport.Tests
{
	/// <summary>
	/// Writes traces through SequestMS2Writer over a WriteToFolderStreamCreator, as CreateExporter
	/// joins them.
	/// </summary>
	public class ExportTests
	{
		[Fact]
		public void WritesOneMs2FilePerRun()
		{
			// The folder has a random name, and the finally block deletes it even when an assert
			// fails.
			DirectoryInfo folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
			try
			{
				using (SequestMS2Writer writer = new SequestMS2Writer(new WriteToFolderStreamCreator(folder)))
				{
					writer.Write(ExportTests.Trace("RunA", 12, 445.127, 2, new double[] { 100.04, 175.119 }, new double[] { 1000, 20.26, 7 }));
					IDictionary<string, object> runB = ExportTests.Trace("RunB", 3, 500, 1, new double[] { 150, 160 }, new double[] { 10, 0 });
					// Replaces the default of 750 seconds, which is 12.5 minutes, so RunB's RTime
					// line reads 0.
					runB["sampleRetentionTime"] = TimeSpan.Zero;
					writer.Write(runB);
					// "runa" differs from "RunA" only in case. The asserts expect just two files,
					// with this scan inside RunA.ms2.
					writer.Write(ExportTests.Trace("runa", 14, 600.5, 3, new double[] { 220 }, new double[] { 30 }));
					writer.Flush();
				}
				Assert.Equal(2, folder.GetFiles("*.ms2").Length);
				string[] header = new string[] { "H\tCreationDate\tunknown", "H\tExtractor\tProgenesis LC-MS MS2 exporter", "H\tExtractorVersion\t1", "H\tExtractorOptions" };
				// The Z lines hold the mass at charge 1: (445.127 − 1.00727646688) × 2 +
				// 1.00727646688 = 889.2467, which gives 889.25. At charge 3, 600.5 gives 1799.49.
				// Peaks are rounded to one decimal, and RunA's third intensity, 7, has no mass, so
				// no line is written for it.
				Assert.Equal(new List<string>(header) { "S\t12\t12\t445.13", "I\tRTime\t12.5", "Z\t2\t889.25", "100 1000", "175.1 20.3", "S\t14\t14\t600.5", "I\tRTime\t12.5", "Z\t3\t1799.49", "220 30" }, File.ReadAllLines(Path.Combine(folder.FullName, "RunA.ms2")));
				Assert.Equal(new List<string>(header) { "S\t3\t3\t500", "I\tRTime\t0", "Z\t1\t500", "150 10", "160 0" }, File.ReadAllLines(Path.Combine(folder.FullName, "RunB.ms2")));
			}
			finally
			{
				folder.Delete(true);
			}
		}

		[Fact]
		public void RunWhoseFileCannotBeCreatedThrowsOnlyOnItsFirstTrace()
		{
			DirectoryInfo missingFolder = new DirectoryInfo(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
			using (SequestMS2Writer writer = new SequestMS2Writer(new WriteToFolderStreamCreator(missingFolder)))
			{
				// The first write of the run throws InvalidOperationException wrapping
				// MS2FileCreationException, and its message names the missing file.
				InvalidOperationException exception = Assert.Throws<InvalidOperationException>(() => writer.Write(ExportTests.Trace("RunA", 1, 500, 1, new double[0], new double[0])));
				Assert.IsType<MS2FileCreationException>(exception.InnerException);
				Assert.Contains(Path.Combine(missingFolder.FullName, "RunA.ms2"), exception.Message);
				// A second trace of the same run must not throw again.
				writer.Write(ExportTests.Trace("RunA", 2, 500, 1, new double[0], new double[0]));
			}
		}

		private static IDictionary<string, object> Trace(string runName, int scanNumber, double mz, int z, double[] masses, double[] intensities)
		{
			return new Dictionary<string, object>()
			{
				{ "runName", runName },
				{ "scanNumber", scanNumber },
				{ "mz", mz },
				{ "z", z },
				{ "sampleRetentionTime", TimeSpan.FromSeconds(750) },
				{ "masses", masses },
				{ "intensities", intensities }
			};
		}
	}
}
