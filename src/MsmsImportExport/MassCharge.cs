namespace MsmsImportExport
{
	/// <summary>
	/// An ion's mass-to-charge ratio at a given charge.
	/// </summary>
	public sealed class MassCharge
	{
		/// <summary>
		/// Mass of a proton in daltons.
		/// </summary>
		private const double protonMass = 1.00727646688;

		private readonly int z;

		public MassCharge(double mz, int z)
		{
			this.MZ = mz;
			this.z = z;
		}

		public double MZ { get; }

		/// <summary>
		/// The same ion at charge 1.
		/// </summary>
		public MassCharge SinglyProtonatedMZ()
		{
			return new MassCharge((this.MZ - MassCharge.protonMass) * this.z + MassCharge.protonMass, 1);
		}
	}
}
