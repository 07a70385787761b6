using Nonlinear.Lcms.Search;
using System.Collections.Generic;
using System.Linq;

namespace MsmsImportExport
{
	/// <summary>
	/// Reads and makes the dictionaries in which the host passes records.
	/// </summary>
	public static class ExtensibilityFormat
	{
		/// <summary>
		/// The value under key, cast to T.
		/// </summary>
		public static T Get<T>(this IDictionary<string, object> values, string key)
		{
			return (T)values[key];
		}

		/// <summary>
		/// The hit as the host's dictionary. Modifications keep the peptide's order.
		/// </summary>
		public static IDictionary<string, object> ToExportFormat(this PeptideSearchHit hit)
		{
			TitledPeptideSearchHit titledHit = hit as TitledPeptideSearchHit;
			IList<PeptideModification> modifications = hit.Peptide.Modifications;
			return new Dictionary<string, object>()
			{
				{ "title", (titledHit == null ? null : titledHit.ScanTitle) },
				{ "score", hit.Score },
				{ "sequence", hit.Peptide.Sequence },
				{ "modificationDescriptions", (from m in modifications select m.Description).ToArray<string>() },
				{ "modificationPositions", (from m in modifications select m.Position).ToArray<int>() },
				{ "precedingAminoAcid", hit.PrecedingAminoAcid },
				{ "followingAminoAcid", hit.FollowingAminoAcid },
				{ "proteinAccession", hit.Protein.Accession },
				{ "proteinDescription", hit.Protein.Description }
			};
		}
	}
}
