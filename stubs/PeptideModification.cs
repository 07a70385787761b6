// Stand-in for the host application's API: a peptide modification, as plain data.
namespace Nonlinear.Lcms.Search
{
	/// <summary>
	/// A modification and the 0-based position of its residue. The residues are not kept by this
	/// stand-in.
	/// </summary>
	public class PeptideModification
	{
		public PeptideModification(string description, int position, string residues)
		{
			this.Description = description;
			this.Position = position;
		}

		public string Description { get; }

		public int Position { get; }
	}
}
