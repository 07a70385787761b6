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
	/// <summary>
	/// Reads .sqt text made of header lines followed by S (spectrum), M (match) and L (locus)
	/// lines.
	/// </summary>
	public sealed class SqtReader : IDisposable
	{
		private readonly StreamReader reader;

		/// <summary>
		/// Fields of the current line, split on tabs with empty fields removed, so indexes count
		/// only non-empty fields. Null at end of stream.
		/// </summary>
		private string[] currentLine;

		private readonly string rawFileName;

		private static readonly char[] modificationIndicators;

		private static readonly Regex modificationExpression;

		private const string aminoAcidsMatch = "aminoAcids";

		private const string symbolMatch = "symbol";

		private const string descriptionMatch = "description";

		static SqtReader()
		{
			// The regex character class accepts the same eight symbols. Change both together.
			SqtReader.modificationIndicators = new char[] { '*', '@', '#', '^', '~', '$', '[', ']' };
			SqtReader.modificationExpression = SqtReader.InitializeModificationTextMatch();
		}

		public SqtReader(string fileName, Stream stream)
		{
			this.reader = new StreamReader(stream);
			this.rawFileName = Path.GetFileNameWithoutExtension(fileName);
		}

		/// <summary>
		/// Lazy: the header is read on the first MoveNext. S must precede M, and M must precede L.
		/// Each L yields one hit using the latest S and M, so a match with three loci gives three
		/// hits.
		/// </summary>
		public IEnumerable<PeptideSearchHit> ReadHits()
		{
			PeptideInformation peptide = null;
			char precedingAminoAcid = ' ';
			char followingAminoAcid = ' ';
			string scanTitle = null;
			double score = Double.NaN;
			IDictionary<char, string> modificationTable = this.ReadVariableModificationsFromHeader();
			// Header reading leaves the first body line in currentLine, so the loop starts without
			// reading. An empty file yields nothing.
			while (this.currentLine != null)
			{
				// Lines with a single field, or with a first field longer than one character, are
				// skipped.
				if (this.currentLine.Length > 1 && this.currentLine[0].Length == 1)
				{
					string str = this.currentLine[0];
					if (str == "S")
					{
						// Resetting here makes an L line that directly follows an S line an error.
						peptide = null;
						scanTitle = SqtReader.ParseSpectrumLine(this.currentLine, this.rawFileName);
					}
					else if (str == "M")
					{
						if (scanTitle == null)
						{
							throw new InvalidOperationException(Resources.MatchLineEncounteredBeforeSpectrumLine);
						}
						// Field 5 holds the score and field 9 holds the peptide.
						SqtReader.ValidateEntryCount(this.currentLine, 10);
						peptide = SqtReader.ParsePeptide(this.currentLine, modificationTable, out precedingAminoAcid, out followingAminoAcid);
						score = SqtReader.ParseCorrelationScore(this.currentLine);
					}
					else if (str == "L")
					{
						if (peptide == null)
						{
							throw new InvalidOperationException(Resources.LocusLineEncounteredBeforeMatchLine);
						}
						ProteinInformation protein = SqtReader.ParseLocusLine(this.currentLine);
						yield return new TitledPeptideSearchHit(protein, peptide, scanTitle, score, precedingAminoAcid, followingAminoAcid);
					}
					else
					{
						throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, Resources.UnrecognizedLineType, new object[] { this.currentLine[0] }));
					}
				}
				this.ReadNextLine();
			}
		}

		private static Regex InitializeModificationTextMatch()
		{
			// "(STY# Phospho)" maps '#' to "STY Phospho".
			return new Regex(string.Format(CultureInfo.InvariantCulture, "\\((?<{0}>[A-Z]+)(?<{1}>[\\^*@#~$\\[\\]]) (?<{2}>[^\\)]+)\\)", new object[] { SqtReader.aminoAcidsMatch, SqtReader.symbolMatch, SqtReader.descriptionMatch }), RegexOptions.Compiled);
		}

		private static string ParseSpectrumLine(string[] currentLine, string rawFileName)
		{
			SqtReader.ValidateEntryCount(currentLine, 10);
			int num = SqtReader.ParseInteger(currentLine[1]);
			int num1 = SqtReader.ParseInteger(currentLine[2]);
			int num2 = SqtReader.ParseInteger(currentLine[3]);
			return string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}.{3}", new object[] { rawFileName, num, num1, num2 });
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
		/// Parsing uses the invariant culture, so '.' is always the decimal separator.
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

		private static void ValidateEntryCount(string[] currentLine, int expected)
		{
			if (currentLine.Length >= expected)
			{
				return;
			}
			string str = string.Join("\t", currentLine);
			throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, Resources.NotEnoughEntriesInLine, new object[] { str }));
		}

		private static ProteinInformation ParseLocusLine(string[] entries)
		{
			SqtReader.ValidateEntryCount(entries, 2);
			// The protein description is optional and is empty when absent.
			return new ProteinInformation(entries[1], (entries.Length > 2 ? entries[2] : string.Empty), -1, null, null);
		}

		private IDictionary<char, string> ReadVariableModificationsFromHeader()
		{
			Dictionary<char, string> chrs = new Dictionary<char, string>();
			// The header runs while the first field is "H" or longer than one character. It stops
			// at the first other line.
			while (this.ReadNextLine() && (this.currentLine[0] == "H" || this.currentLine[0].Length > 1))
			{
				// A multi-character first field is read as modification specifiers through the
				// regex.
				if (this.currentLine[0].Length > 1)
				{
					foreach (Tuple<char, string> tuple in SqtReader.ParseModificationSpecifierLine(this.currentLine))
					{
						// A symbol defined twice throws ArgumentException from Add.
						chrs.Add(tuple.Item1, tuple.Item2);
					}
				}
				else if (this.currentLine.Length > 1 && this.currentLine[1] == "DiffMod")
				{
					for (int i = 2; i < this.currentLine.Length; i++)
					{
						string[] strArrays = this.currentLine[i].Split(new char[] { ' ' });
						for (int j = 0; j < strArrays.Length; j++)
						{
							string str = strArrays[j];
							// Only the first symbol in a token counts.
							int num = str.IndexOfAny(SqtReader.modificationIndicators);
							if (num <= -1)
							{
								continue;
							}
							char chr = str[num];
							// "M*=+15.995" gives '*' mapped to "M +15.995".
							string str1 = str.Replace(chr, ' ').Replace("=", string.Empty).Replace("(", string.Empty).Replace(")", string.Empty);
							str1 = str1.Trim();
							chrs.Add(chr, str1);
						}
					}
				}
			}
			return chrs;
		}

		public static IEnumerable<Tuple<char, string>> ParseModificationSpecifierLine(IEnumerable<string> currentLine)
		{
			foreach (string str in currentLine)
			{
				for (Match i = SqtReader.modificationExpression.Match(str); i.Success; i = i.NextMatch())
				{
					string value = i.Groups[SqtReader.aminoAcidsMatch].Value;
					string str1 = i.Groups[SqtReader.symbolMatch].Value;
					string value1 = i.Groups[SqtReader.descriptionMatch].Value;
					yield return Tuple.Create<char, string>(str1[0], string.Format(CultureInfo.InvariantCulture, "{0} {1}", new object[] { value, value1 }));
				}
			}
		}

		private static PeptideInformation ParsePeptide(string[] entries, IDictionary<char, string> modificationTable, out char precedingAminoAcid, out char followingAminoAcid)
		{
			return SqtReader.ParsePeptideInformation(entries[9], modificationTable, out precedingAminoAcid, out followingAminoAcid);
		}

		private static PeptideInformation ParsePeptideInformation(string peptideLine, IDictionary<char, string> modificationTable, out char preceding, out char following)
		{
			string[] strArrays = peptideLine.Split(new char[] { '.' });
			// "K.PEPT*IDE.R" gives preceding 'K', following 'R' and sequence "PEPT*IDE". Parts
			// beyond the third are ignored.
			SqtReader.ValidateEntryCount(strArrays, 3);
			preceding = SqtReader.ParseAdjoiningAminoAcid(strArrays[0]);
			following = SqtReader.ParseAdjoiningAminoAcid(strArrays[2]);
			SqtReader.ParsedModifications parsedModification = SqtReader.ParseModifications(strArrays[1], modificationTable);
			return new PeptideInformation(parsedModification.UnmodifiedSequence, parsedModification.Modifications, -1);
		}

		private static SqtReader.ParsedModifications ParseModifications(string sequence, IDictionary<char, string> modificationTable)
		{
			// With an empty table no symbol is removed, so any symbol in the sequence fails the A
			// to Z check below.
			char[] array = modificationTable.Keys.ToArray();
			List<PeptideModification> peptideModifications = new List<PeptideModification>();
			string str = sequence;
			int num = str.IndexOfAny(array);
			while (num > -1)
			{
				char chr = str[num];
				// The position is the 0-based index of the residue before the symbol: "PEPT*IDE"
				// gives 3. A leading symbol gives -1. Each symbol is removed before the next
				// search, so positions refer to the unmodified sequence.
				peptideModifications.Add(new PeptideModification(modificationTable[chr], num - 1, null));
				str = str.Remove(num, 1);
				num = str.IndexOfAny(array);
			}
			// Lowercase letters or leftover symbols reject the sequence.
			if (str.Any((char c) => c < 'A' || c > 'Z'))
			{
				throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, Resources.UnrecognizedSymbolInSequence, new object[] { sequence }));
			}
			return new SqtReader.ParsedModifications(str, peptideModifications);
		}

		private static char ParseAdjoiningAminoAcid(string adjoiningAminoAcid)
		{
			char chr = ' ';
			// "-" marks a terminus and becomes a space, the same as an empty part.
			if (adjoiningAminoAcid.Length > 0 && adjoiningAminoAcid != "-")
			{
				chr = adjoiningAminoAcid[0];
			}
			return chr;
		}

		private bool ReadNextLine()
		{
			string str = string.Empty;
			// Blank lines are skipped. Null ends the stream.
			while (string.IsNullOrEmpty(str) && str != null)
			{
				str = this.reader.ReadLine();
			}
			this.currentLine = (str == null ? null : (
				from s in str.Split(new char[] { '\t' })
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
