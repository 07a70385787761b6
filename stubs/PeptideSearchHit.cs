// Stand-in for the host application's API: a peptide search hit, as plain data.
namespace Nonlinear.Lcms.Search
{
	/// <summary>
	/// A peptide matched to a protein, with its score and the residues on either side.
	/// </summary>
	public class PeptideSearchHit
	{
		public PeptideSearchHit(ProteinInformation protein, PeptideInformation peptide, double score, char precedingAminoAcid, char followingAminoAcid)
		{
			this.Protein = protein;
			this.Peptide = peptide;
			this.Score = score;
			this.PrecedingAminoAcid = precedingAminoAcid;
			this.FollowingAminoAcid = followingAminoAcid;
		}

		public ProteinInformation Protein { get; }

		public PeptideInformation Peptide { get; }

		public double Score { get; }

		public char PrecedingAminoAcid { get; }

		public char FollowingAminoAcid { get; }
	}
}
