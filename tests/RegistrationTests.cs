/*
 * Builds a MEF container from the plug-in assembly alone. It expects exactly one export under each
 * contract name, each with its identifier, and the import's title. The import's MsmsExportMethod
 * metadata must name the export's identifier, which ties the two jobs together.
 */
using Nonlinear.Extensibility;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using Xunit;

namespace SequestSqtMsmsImportExport.Tests
{
	/// <summary>
	/// Finds the plug-in's two jobs through MEF, as the host does.
	/// </summary>
	public class RegistrationTests
	{
		[Fact]
		public void ExportsBothJobsByContractName()
		{
			using (AssemblyCatalog catalog = new AssemblyCatalog(typeof(SequestSqtMsmsApi).Assembly))
			{
				using (CompositionContainer container = new CompositionContainer(catalog))
				{
					Lazy<Func<IExtensibilityDataWriter>, IDictionary<string, object>> export = Assert.Single(container.GetExports<Func<IExtensibilityDataWriter>, IDictionary<string, object>>("Nonlinear.Rothbury.Lcms.MsmsExportMethod2"));
					Lazy<Func<IEnumerable<IDictionary<string, object>>>, IDictionary<string, object>> import = Assert.Single(container.GetExports<Func<IEnumerable<IDictionary<string, object>>>, IDictionary<string, object>>("Nonlinear.Rothbury.Lcms.ProteinIdImportMethod2"));
					Assert.Equal("SequestMs2Export", export.Metadata["Identifier"]);
					Assert.Equal("SequestSqtImport", import.Metadata["Identifier"]);
					Assert.Equal("SEQUEST (.sqt and .ms2)", import.Metadata["Title"]);
					Assert.Equal(export.Metadata["Identifier"], import.Metadata["MsmsExportMethod"]);
				}
			}
		}
	}
}
