using System.IO;

namespace MMXSaveGameConverter
{
	internal sealed class LgsReadState : IReaderState
	{
		public readonly Stream LgsInput;
		public readonly Stream PngInput;
		public          bool   SaveMetaReaded;
		public          bool   SaveGameReaded;
		public          bool   ScreenshotReaded;

		readonly DisposableStack _disposables = new DisposableStack();
		
		public LgsReadState(string fullPath)
		{
			// Data and screenshot are sibling files sharing one base name. Both streams are
			// registered so that Dispose closes them together, also when the second fails to open.
			try
			{
				LgsInput = _disposables.Add(File.OpenRead(Path.ChangeExtension(fullPath, ".lgs")));
				PngInput = _disposables.Add(File.OpenRead(Path.ChangeExtension(fullPath, ".png")));
			}
			catch
			{
				Dispose();
				throw;
			}
		}
		public void Dispose()
		{
			_disposables.Dispose();
		}
	}
}
