using System;

namespace MMXSaveGameConverter
{
	/// <summary>
	/// The open input of one save, as a FileReaderBase reads it.
	/// </summary>
	internal interface IReaderState : IDisposable
	{
	}
}
