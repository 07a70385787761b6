// Stand-in for the host application's API: the writer that an export method returns.
using System;
using System.Collections.Generic;

namespace Nonlinear.Extensibility
{
	/// <summary>
	/// Takes the host's records one at a time, each as a dictionary of named values.
	/// </summary>
	public interface IExtensibilityDataWriter : IDisposable
	{
		void Write(IDictionary<string, object> values);

		void Flush();
	}
}
