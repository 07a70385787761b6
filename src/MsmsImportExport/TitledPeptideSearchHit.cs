using Nonlinear.Lcms.Search;

namespace MsmsImportExport
{
	/// <summary>
	/// A peptide search hit that also names its scan as "raw.firstScan.lastScan.charge".
	/// </summary>
	public class TitledPeptideSearchHit : PeptideSearchHit
	{
		public TitledPeptideSearchHit(ProteinInformation protein, PeptideInformation peptide, string scanTitle, double score, char precedingAminoAcid, char followingAminoAcid) : base(protein, peptide, score, precedingAminoAcid, followingAminoAcid)
		{
			this.ScanTitle = scanTitle;
		}

		public string ScanTitle { get; }
	}
}
