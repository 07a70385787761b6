using MsmsImportExport;
using Nonlinear.Extensibility;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
namespace SequestSqtMsmsImportExport
{
	public sealed class SequestMS2Writer : IExtensibilityDataWriter, IDisposable
	{
		private readonly IExportStreamCreator streamCreator;

		private readonly Dictionary<string, ISequestMs2LineWriter> writers;

		public SequestMS2Writer(IExportStreamCreator streamCreator)
		{
			this.streamCreator = streamCreator;
			// Run names that differ only in case share one writer and therefore one file.
			this.writers = new Dictionary<string, ISequestMs2LineWriter>(StringComparer.OrdinalIgnoreCase);
		}

		public void Write(IDictionary<string, object> msmsTrace)
		{
			string runName = msmsTrace.Get<string>("runName");
			ISequestMs2LineWriter writer = this.Writer(runName);
			int scanNumber = msmsTrace.Get<int>("scanNumber");
			double mz = msmsTrace.Get<double>("mz");
			int charge = msmsTrace.Get<int>("z");
			TimeSpan retentionTime = msmsTrace.Get<TimeSpan>("sampleRetentionTime");
			MassCharge precursorMassCharge = new MassCharge(mz, charge);
			// The scan number fills both the first and last scan fields. "0.##" keeps at most two
			// decimals, e.g. 445.127 gives "445.13".
			writer.WriteLine(string.Format(CultureInfo.InvariantCulture, "S\t{0}\t{0}\t{1:0.##}", new object[] { scanNumber, mz }));
			// Retention time is written in minutes with at most two decimals, e.g. 90 seconds
			// gives "1.5".
			writer.WriteLine(string.Format(CultureInfo.InvariantCulture, "I\tRTime\t{0:0.##}", new object[] { retentionTime.TotalMinutes }));
			// The second field is whatever MassCharge.SinglyProtonatedMZ derives from the
			// precursor m/z and charge.
			writer.WriteLine(string.Format(CultureInfo.InvariantCulture, "Z\t{0}\t{1:0.##}", new object[] { charge, precursorMassCharge.SinglyProtonatedMZ().MZ }));
			IEnumerator masses = msmsTrace.Get<double[]>("masses").GetEnumerator();
			IEnumerator intensities = msmsTrace.Get<double[]>("intensities").GetEnumerator();
			// Peaks are paired by position and the loop stops at the shorter array, so surplus
			// masses or intensities are dropped. Each value keeps one decimal, e.g. 1234.56 gives
			// "1234.6".
			while (masses.MoveNext() && intensities.MoveNext())
			{
				writer.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0:0.#} {1:0.#}", new object[] { masses.Current, intensities.Current }));
			}
		}

		/// <summary>
		/// Returns the cached writer for the run, or creates and caches one. Only
		/// MS2FileCreationException is caught here; any other creation error propagates and caches
		/// nothing.
		/// </summary>
		private ISequestMs2LineWriter Writer(string run)
		{
			ISequestMs2LineWriter writer;
			if (this.writers.TryGetValue(run, out writer))
			{
				return writer;
			}
			try
			{
				writer = this.InitializeWriter(run);
				this.writers.Add(run, writer);
			}
			catch (MS2FileCreationException exception)
			{
				// The discarding writer is cached before rethrowing. Only the first trace of a
				// failed run raises, and its later traces are dropped instead of retrying the
				// file.
				this.writers.Add(run, new FailedFileMs2LineWriter());
				throw new InvalidOperationException(exception.Message, exception);
			}
			return writer;
		}

		private ISequestMs2LineWriter InitializeWriter(string run)
		{
			// The file is named after the run, e.g. run "A1" gives "A1.ms2".
			string fileName = string.Concat(run, ".ms2");
			Stream stream = this.streamCreator.CreateExportStream(fileName);
			StreamWriter streamWriter = new StreamWriter(stream);
			SequestMs2LineWriter sequestMs2LineWriter = new SequestMs2LineWriter(streamWriter);
			// Header lines go out as soon as the writer exists, so they come before the first
			// spectrum of the run.
			sequestMs2LineWriter.WriteLine("H\tCreationDate\tunknown");
			sequestMs2LineWriter.WriteLine("H\tExtractor\tProgenesis LC-MS MS2 exporter");
			sequestMs2LineWriter.WriteLine("H\tExtractorVersion\t1");
			sequestMs2LineWriter.WriteLine("H\tExtractorOptions");
			return sequestMs2LineWriter;
		}

		public void Dispose()
		{
			foreach (ISequestMs2LineWriter writer in this.writers.Values)
			{
				writer.Close();
			}
			this.writers.Clear();
		}

		public void Flush()
		{
			foreach (ISequestMs2LineWriter writer in this.writers.Values)
			{
				writer.Flush();
			}
		}
	}
}
