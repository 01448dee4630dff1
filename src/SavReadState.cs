/*
 * Opens the given path unchanged as one read stream and carries per-part read flags; Dispose
 * closes the stream.
 */
using System.IO;

namespace MMXSaveGameConverter
{
	internal sealed class SavReadState : IReaderState
	{
		public readonly Stream SavInput;
		public          bool   SaveMetaReaded;
		public          bool   SaveGameReaded;
		public          bool   ScreenshotReaded;

		public SavReadState(string fullPath)
		{
			SavInput = File.OpenRead(fullPath);
		}
		public void Dispose()
		{
			SavInput.Dispose();
		}
	}
}
