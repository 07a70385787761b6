// Stand-in for the host application's API: a protein, as plain data.
namespace Nonlinear.Lcms.Search
{
	/// <summary>
	/// A protein's accession and description. The other values are not kept by this stand-in.
	/// </summary>
	public class ProteinInformation
	{
		public ProteinInformation(string accession, string description, int databaseIndex, string sequence, string species)
		{
			this.Accession = accession;
			this.Description = description;
		}

		public string Accession { get; }

		public string Description { get; }
	}
}
