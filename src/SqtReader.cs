/*
 * Parses SEQUEST .sqt text into peptide search hits. ReadNextLine splits each line into
 * tab-separated fields, skips blank lines and drops empty fields; currentLine holds that shared
 * cursor. ReadHits first calls the header pass, which collects a symbol-to-description
 * modification table and leaves the first non-header line in currentLine. It then walks S, M and L
 * lines in order. An S line sets the scan title, an M line sets the current peptide and score, and
 * every L line yields one hit built from that state. The table is used to strip modification
 * symbols out of peptide sequences.
 */
using MsmsImportExport;
using Nonlinear.Lcms.Search;
using SequestSqtMsmsImportExport.Properties;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace SequestSqtMsmsImportExport
{
	public sealed class SqtReader : IDisposable
	{
		private readonly StreamReader reader;

		private string[] currentLine;

		private readonly string rawFileName;

		/// <summary>
		/// Symbols looked for inside DiffMod header tokens.
		/// </summary>
		private static readonly char[] modificationIndicators;

		/// <summary>
		/// Matches specifiers such as "(STY* +79.966)", giving amino acids "STY", symbol '*' and
		/// description "+79.966".
		/// </summary>
		private static readonly Regex modificationExpression;

		private const string aminoAcidsMatch = "aminoAcids";

		private const string symbolMatch = "symbol";

		private const string descriptionMatch = "description";

		static SqtReader()
		{
			SqtReader.modificationIndicators = new char[] { '*', '@', '#', '^', '~', '$', '[', ']' };
			SqtReader.modificationExpression = SqtReader.InitializeModificationTextMatch();
		}

		public SqtReader(string fileName, Stream stream)
		{
			this.reader = new StreamReader(stream);
			this.rawFileName = Path.GetFileNameWithoutExtension(fileName);
		}

		/// <summary>
		/// Lazy iterator: nothing is read until enumeration starts. Lines with a single field, or
		/// whose first field is longer than one character, are passed over.
		/// </summary>
		public IEnumerable<PeptideSearchHit> ReadHits()
		{
			PeptideInformation peptide = null;
			char precedingAminoAcid = ' ';
			char followingAminoAcid = ' ';
			string scanTitle = null;
			double score = Double.NaN;
			IDictionary<char, string> modificationTable = this.ReadVariableModificationsFromHeader();
			while (this.currentLine != null)
			{
				if (this.currentLine.Length > 1 && this.currentLine[0].Length == 1)
				{
					string lineType = this.currentLine[0];
					if (lineType == "S")
					{
						// A new spectrum clears the peptide, so an L line before that spectrum's
						// first M line raises.
						peptide = null;
						scanTitle = SqtReader.ParseSpectrumLine(this.currentLine, this.rawFileName);
					}
					else if (lineType == "M")
					{
						if (scanTitle == null)
						{
							throw new InvalidOperationException(Resources.MatchLineEncounteredBeforeSpectrumLine);
						}
						// Ten fields are required because the score is at index 5 and the peptide
						// at index 9.
						SqtReader.ValidateEntryCount(this.currentLine, 10);
						peptide = SqtReader.ParsePeptide(this.currentLine, modificationTable, out precedingAminoAcid, out followingAminoAcid);
						score = SqtReader.ParseCorrelationScore(this.currentLine);
					}
					else if (lineType == "L")
					{
						if (peptide == null)
						{
							throw new InvalidOperationException(Resources.LocusLineEncounteredBeforeMatchLine);
						}
						ProteinInformation protein = SqtReader.ParseLocusLine(this.currentLine);
						// One hit per locus, so a match followed by three L lines yields three
						// hits sharing the peptide and score.
						yield return new TitledPeptideSearchHit(protein, peptide, scanTitle, score, precedingAminoAcid, followingAminoAcid);
					}
					else
					{
						// Any other one-character type, including an H line after the data has
						// started, aborts parsing.
						throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, Resources.UnrecognizedLineType, new object[] { this.currentLine[0] }));
					}
				}
				this.ReadNextLine();
			}
		}

		private static Regex InitializeModificationTextMatch()
		{
			return new Regex(string.Format(CultureInfo.InvariantCulture, "\\((?<{0}>[A-Z]+)(?<{1}>[\\^*@#~$\\[\\]]) (?<{2}>[^\\)]+)\\)", new object[] { SqtReader.aminoAcidsMatch, SqtReader.symbolMatch, SqtReader.descriptionMatch }), RegexOptions.Compiled);
		}

		private static string ParseSpectrumLine(string[] currentLine, string rawFileName)
		{
			SqtReader.ValidateEntryCount(currentLine, 10);
			int firstScan = SqtReader.ParseInteger(currentLine[1]);
			int lastScan = SqtReader.ParseInteger(currentLine[2]);
			int charge = SqtReader.ParseInteger(currentLine[3]);
			return string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}.{3}", new object[] { rawFileName, firstScan, lastScan, charge });
		}

		private static int ParseInteger(string text)
		{
			return SqtReader.SafeParse<int>(text, int.Parse);
		}

		private static double ParseCorrelationScore(string[] entries)
		{
			return SqtReader.SafeParse<double>(entries[5], double.Parse);
		}

		/// <summary>
		/// Parses with the invariant culture. Text such as "abc", or "3000000000" for an int, is
		/// rethrown as InvalidOperationException with the CouldNotParse message.
		/// </summary>
		private static T SafeParse<T>(string text, Func<string, IFormatProvider, T> parse)
		{
			try
			{
				return parse(text, CultureInfo.InvariantCulture);
			}
			catch (FormatException formatException)
			{
				throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, Resources.CouldNotParse, new object[] { text }), formatException);
			}
			catch (OverflowException overflowException)
			{
				throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, Resources.CouldNotParse, new object[] { text }), overflowException);
			}
		}

		/// <summary>
		/// The error message shows the fields rejoined with tabs; empty fields were already dropped
		/// by ReadNextLine.
		/// </summary>
		private static void ValidateEntryCount(string[] entries, int expected)
		{
			if (entries.Length >= expected)
			{
				return;
			}
			string line = string.Join("\t", entries);
			throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, Resources.NotEnoughEntriesInLine, new object[] { line }));
		}

		private static ProteinInformation ParseLocusLine(string[] entries)
		{
			SqtReader.ValidateEntryCount(entries, 2);
			// Field 1 is the locus name; field 2 is an optional description that defaults to an
			// empty string.
			return new ProteinInformation(entries[1], (entries.Length > 2 ? entries[2] : string.Empty), -1, null, null);
		}

		/// <summary>
		/// Reads the first line itself, so ReadHits must not read before calling it. Looping
		/// continues while the line is an H line or its first field is longer than one character.
		/// </summary>
		private IDictionary<char, string> ReadVariableModificationsFromHeader()
		{
			Dictionary<char, string> modifications = new Dictionary<char, string>();
			while (this.ReadNextLine() && (this.currentLine[0] == "H" || this.currentLine[0].Length > 1))
			{
				if (this.currentLine[0].Length > 1)
				{
					foreach (Tuple<char, string> tuple in SqtReader.ParseModificationSpecifierLine(this.currentLine))
					{
						// A symbol defined twice makes Dictionary.Add throw ArgumentException.
						modifications.Add(tuple.Item1, tuple.Item2);
					}
				}
				else if (this.currentLine.Length > 1 && this.currentLine[1] == "DiffMod")
				{
					for (int i = 2; i < this.currentLine.Length; i++)
					{
						string[] tokens = this.currentLine[i].Split(new char[] { ' ' });
						for (int j = 0; j < tokens.Length; j++)
						{
							string token = tokens[j];
							int symbolIndex = token.IndexOfAny(SqtReader.modificationIndicators);
							if (symbolIndex <= -1)
							{
								continue;
							}
							char symbol = token[symbolIndex];
							// E.g. token "STY*=+80.000" gives symbol '*' and description "STY
							// +80.000".
							string description = token.Replace(symbol, ' ').Replace("=", string.Empty).Replace("(", string.Empty).Replace(")", string.Empty);
							description = description.Trim();
							modifications.Add(symbol, description);
						}
					}
				}
			}
			return modifications;
		}

		/// <summary>
		/// Yields one entry per specifier in each field, keyed by symbol, with the value
		/// "aminoAcids description", e.g. ('*', "STY +79.966").
		/// </summary>
		public static IEnumerable<Tuple<char, string>> ParseModificationSpecifierLine(IEnumerable<string> currentLine)
		{
			foreach (string field in currentLine)
			{
				for (Match match = SqtReader.modificationExpression.Match(field); match.Success; match = match.NextMatch())
				{
					string aminoAcids = match.Groups[SqtReader.aminoAcidsMatch].Value;
					string symbol = match.Groups[SqtReader.symbolMatch].Value;
					string description = match.Groups[SqtReader.descriptionMatch].Value;
					yield return Tuple.Create<char, string>(symbol[0], string.Format(CultureInfo.InvariantCulture, "{0} {1}", new object[] { aminoAcids, description }));
				}
			}
		}

		private static PeptideInformation ParsePeptide(string[] entries, IDictionary<char, string> modificationTable, out char precedingAminoAcid, out char followingAminoAcid)
		{
			return SqtReader.ParsePeptideInformation(entries[9], modificationTable, out precedingAminoAcid, out followingAminoAcid);
		}

		/// <summary>
		/// Expects "prev.sequence.next", e.g. "K.AM*K.-". Here that gives preceding 'K', following
		/// ' ' and sequence "AM*K"; parts after the third are ignored.
		/// </summary>
		private static PeptideInformation ParsePeptideInformation(string peptideLine, IDictionary<char, string> modificationTable, out char preceding, out char following)
		{
			string[] parts = peptideLine.Split(new char[] { '.' });
			SqtReader.ValidateEntryCount(parts, 3);
			preceding = SqtReader.ParseAdjoiningAminoAcid(parts[0]);
			following = SqtReader.ParseAdjoiningAminoAcid(parts[2]);
			SqtReader.ParsedModifications parsedModification = SqtReader.ParseModifications(parts[1], modificationTable);
			return new PeptideInformation(parsedModification.UnmodifiedSequence, parsedModification.Modifications, -1);
		}

		/// <summary>
		/// Repeatedly takes the first known symbol, records it at the position of the residue
		/// before it, and removes it. E.g. "AM*KC#R" records position 1 and then 3, leaving
		/// "AMKCR". A symbol at the very start gives position -1. Anything left outside A-Z, such
		/// as an unknown symbol, raises.
		/// </summary>
		private static SqtReader.ParsedModifications ParseModifications(string sequence, IDictionary<char, string> modificationTable)
		{
			char[] symbols = modificationTable.Keys.ToArray();
			List<PeptideModification> peptideModifications = new List<PeptideModification>();
			string unmodifiedSequence = sequence;
			int index = unmodifiedSequence.IndexOfAny(symbols);
			while (index > -1)
			{
				char symbol = unmodifiedSequence[index];
				peptideModifications.Add(new PeptideModification(modificationTable[symbol], index - 1, null));
				unmodifiedSequence = unmodifiedSequence.Remove(index, 1);
				index = unmodifiedSequence.IndexOfAny(symbols);
			}
			if (unmodifiedSequence.Any((char c) => c < 'A' || c > 'Z'))
			{
				throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, Resources.UnrecognizedSymbolInSequence, new object[] { sequence }));
			}
			return new SqtReader.ParsedModifications(unmodifiedSequence, peptideModifications);
		}

		private static char ParseAdjoiningAminoAcid(string adjoiningAminoAcid)
		{
			char aminoAcid = ' ';
			// "-" or an empty part marks a terminus and becomes a space.
			if (adjoiningAminoAcid.Length > 0 && adjoiningAminoAcid != "-")
			{
				aminoAcid = adjoiningAminoAcid[0];
			}
			return aminoAcid;
		}

		/// <summary>
		/// Because empty fields are dropped, field indices count only non-empty fields. At end of
		/// stream currentLine becomes null and the method returns false.
		/// </summary>
		private bool ReadNextLine()
		{
			string line = string.Empty;
			while (string.IsNullOrEmpty(line) && line != null)
			{
				line = this.reader.ReadLine();
			}
			this.currentLine = (line == null ? null : (
				from s in line.Split(new char[] { '\t' })
				where s.Length > 0
				select s).ToArray<string>());
			return this.currentLine != null;
		}

		public void Dispose()
		{
			if (this.reader != null)
			{
				this.reader.Close();
			}
		}

		/// <summary>
		/// Pairs the symbol-free sequence with the modifications taken from it.
		/// </summary>
		private struct ParsedModifications
		{
			public readonly List<PeptideModification> Modifications;

			public readonly string UnmodifiedSequence;

			public ParsedModifications(string unmodifiedSequence, List<PeptideModification> modifications)
			{
				this.Modifications = modifications;
				this.UnmodifiedSequence = unmodifiedSequence;
			}
		}
	}
}
