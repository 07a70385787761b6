using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Resources;
using System.Runtime.CompilerServices;

namespace SequestSqtMsmsImportExport.Properties
{
	[DebuggerNonUserCode]
	[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
	internal class Resources
	{
		private static ResourceManager resourceMan;

		private static CultureInfo resourceCulture;

		[SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		internal Resources()
		{
		}

		internal static string CouldNotCreateFile
		{
			get
			{
				return Resources.ResourceManager.GetString("CouldNotCreateFile", Resources.resourceCulture);
			}
		}

		internal static string CouldNotParse
		{
			get
			{
				return Resources.ResourceManager.GetString("CouldNotParse", Resources.resourceCulture);
			}
		}

		internal static string ImportSearchResults
		{
			get
			{
				return Resources.ResourceManager.GetString("ImportSearchResults", Resources.resourceCulture);
			}
		}

		internal static string LocusLineEncounteredBeforeMatchLine
		{
			get
			{
				return Resources.ResourceManager.GetString("LocusLineEncounteredBeforeMatchLine", Resources.resourceCulture);
			}
		}

		internal static string MatchLineEncounteredBeforeSpectrumLine
		{
			get
			{
				return Resources.ResourceManager.GetString("MatchLineEncounteredBeforeSpectrumLine", Resources.resourceCulture);
			}
		}

		internal static string NotEnoughEntriesInLine
		{
			get
			{
				return Resources.ResourceManager.GetString("NotEnoughEntriesInLine", Resources.resourceCulture);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static ResourceManager ResourceManager
		{
			get
			{
				if (Resources.resourceMan == null)
				{
					Resources.resourceMan = new ResourceManager("SequestSqtMsmsImportExport.Properties.Resources", typeof(Resources).Assembly);
				}
				return Resources.resourceMan;
			}
		}

		internal static string SqtFileFilter
		{
			get
			{
				return Resources.ResourceManager.GetString("SqtFileFilter", Resources.resourceCulture);
			}
		}

		internal static string UnrecognizedLineType
		{
			get
			{
				return Resources.ResourceManager.GetString("UnrecognizedLineType", Resources.resourceCulture);
			}
		}

		internal static string UnrecognizedSymbolInSequence
		{
			get
			{
				return Resources.ResourceManager.GetString("UnrecognizedSymbolInSequence", Resources.resourceCulture);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static CultureInfo Culture
		{
			get
			{
				return Resources.resourceCulture;
			}
			set
			{
				Resources.resourceCulture = value;
			}
		}
	}
}
