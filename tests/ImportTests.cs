/*
 * Tests the reading of .sqt text into hits and their dictionary form. ReadsOneHitPerLocus gives
 * one match two locus lines and expects two hits. These share every peptide value and differ only
 * in their protein. The theory checks the exact message for each malformed input.
 */
using MsmsImportExport;
using Nonlinear.Lcms.Search;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace SequestSqtMsmsImportExport.Tests
{
	/// <summary>
	/// Reads .sqt text through SqtReader and ToExportFormat, as ImportExtensibilityFormatHits joins
	/// them.
	/// </summary>
	public class ImportTests
	{
		/// <summary>
		/// Scans 1203 to 1204 at charge 2. The line is reused as the spectrum before matches in
		/// several cases.
		/// </summary>
		private const string spectrumLine = "S\t1203\t1204\t2\t0\tserver\t1234.56\t100.0\t0.0\t5\n";

		[Fact]
		public void ReadsOneHitPerLocus()
		{
			// The DiffMod header declares '*' as +15.995 on M, and its continued line declares '#'
			// as Phospho on S, T or Y. The preceding residue is '-'.
			string sqt = "H\tSQTGenerator\tSEQUEST\nH\tDiffMod\tM*=+15.995\n(STY# Phospho)\n\n" + ImportTests.spectrumLine + "M\t1\t1\t1234.5\t0.0\t3.21\t250.0\t10\t20\t-.PEPM*IDES#K.R\tU\nL\tsp|P12345|ABC\tSome protein\nL\tsp|P99999|XYZ\n";
			List<IDictionary<string, object>> hits = (from h in ImportTests.Read(sqt) select h.ToExportFormat()).ToList<IDictionary<string, object>>();
			Assert.Equal(2, hits.Count);
			foreach (IDictionary<string, object> hit in hits)
			{
				// The title joins the file name without its extension with the first scan, last
				// scan and charge.
				Assert.Equal("sample.1203.1204.2", hit["title"]);
				Assert.Equal(3.21, hit["score"]);
				Assert.Equal("PEPMIDESK", hit["sequence"]);
				Assert.Equal(new string[] { "M +15.995", "STY Phospho" }, hit["modificationDescriptions"]);
				// Markers are stripped from PEPM*IDES#K, and each records the 0-based index of its
				// residue: M at 3 and S at 7.
				Assert.Equal(new int[] { 3, 7 }, hit["modificationPositions"]);
				// The '-' before the peptide becomes a space.
				Assert.Equal(' ', hit["precedingAminoAcid"]);
				Assert.Equal('R', hit["followingAminoAcid"]);
			}
			Assert.Equal("sp|P12345|ABC", hits[0]["proteinAccession"]);
			Assert.Equal("Some protein", hits[0]["proteinDescription"]);
			Assert.Equal("sp|P99999|XYZ", hits[1]["proteinAccession"]);
			// A locus line without a description gives an empty string, not null.
			Assert.Equal(string.Empty, hits[1]["proteinDescription"]);
		}

		/// <summary>
		/// Each case follows one header line. The lower-case 't' in the last case is rejected as a
		/// symbol.
		/// </summary>
		[Theory]
		[InlineData(ImportTests.spectrumLine + "L\tP1\n", "A locus (L) line was found before any match (M) line.")]
		[InlineData("M\t1\t1\t1234.5\t0.0\t3.21\t250.0\t10\t20\tK.PEPTIDE.R\n", "A match (M) line was found before any spectrum (S) line.")]
		[InlineData("X\tfoo\n", "Unrecognized line type 'X'.")]
		[InlineData(ImportTests.spectrumLine + "M\t1\t1\n", "Not enough entries in the line 'M\t1\t1'.")]
		[InlineData("S\tabc\t1204\t2\t0\tserver\t1234.56\t100.0\t0.0\t5\n", "Could not parse 'abc' as a number.")]
		[InlineData(ImportTests.spectrumLine + "M\t1\t1\t1234.5\t0.0\t3.21\t250.0\t10\t20\tK.PEPtIDE.R\n", "Unrecognized symbol in the sequence 'PEPtIDE'.")]
		public void MalformedLineThrowsItsMessage(string sqt, string message)
		{
			InvalidOperationException exception = Assert.Throws<InvalidOperationException>(() => ImportTests.Read("H\tSQTGenerator\tSEQUEST\n" + sqt));
			Assert.Equal(message, exception.Message);
		}

		private static List<PeptideSearchHit> Read(string sqt)
		{
			// ToList reads every hit while the reader over the in-memory bytes is still open.
			using (SqtReader reader = new SqtReader("sample.sqt", new MemoryStream(Encoding.UTF8.GetBytes(sqt))))
			{
				return reader.ReadHits().ToList<PeptideSearchHit>();
			}
		}
	}
}
