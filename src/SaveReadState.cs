/*
 * Opens the given path as one read stream for a reader to consume, with per-part flags including
 * FileMetaReaded; Dispose closes that stream.
 */
using System.IO;

namespace MMXSaveGameConverter
{
	internal sealed class SaveReadState : IReaderState
	{
		public readonly Stream SaveInput;
		public          bool   FileMetaReaded;
		public          bool   SaveMetaReaded;
		public          bool   SaveGameReaded;
		public          bool   ScreenshotReaded;

		public SaveReadState(string fullPath)
		{
			SaveInput = File.OpenRead(fullPath);
		}
		public void Dispose()
		{
			SaveInput.Dispose();
		}
	}
}
