// Stand-in for the host application's API: a peptide, as plain data.
using System.Collections.Generic;

namespace Nonlinear.Lcms.Search
{
	/// <summary>
	/// An unmodified peptide sequence and its modifications. The missed cleavages are not kept by
	/// this stand-in.
	/// </summary>
	public class PeptideInformation
	{
		public PeptideInformation(string sequence, IList<PeptideModification> modifications, int missedCleavages)
		{
			this.Sequence = sequence;
			this.Modifications = modifications;
		}

		public string Sequence { get; }

		public IList<PeptideModification> Modifications { get; }
	}
}
