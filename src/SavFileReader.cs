/*
 * Reads a save whose header, body and screenshot lie in one stream, in that order. Each call
 * passes the reader state's flags by reference to GameDataReader, which first reads any earlier
 * part not yet read. This lets a later part be asked for without asking for the earlier ones.
 */
using System.IO;
using System.Windows.Media.Imaging;
using Legacy.Core.SaveGameManagement;
using MMXSaveGameConverter.ViewModel;

namespace MMXSaveGameConverter
{
	/// <summary>
	/// A .sav file holds the game save data, then Int32 length and that many bytes of PNG
	/// screenshot.
	/// </summary>
	internal sealed class SavFileReader : FileReaderBase
	{
		readonly string _fullPath;

		public SavFileReader(string fullPath)
		{
			_fullPath = fullPath;
		}

		public override IReaderState Read()
		{
			return new SavReadState(_fullPath);
		}

		/// <summary>
		/// The name is the file name without extension: "Auto.sav" gives "Auto", and the stream is
		/// not touched.
		/// </summary>
		public override SaveFileMeta ReadFileMeta(IReaderState readerState)
		{
			return new SaveFileMeta(Path.GetFileNameWithoutExtension(_fullPath));
		}

		public override SaveGameMeta ReadSaveMeta(IReaderState readerState)
		{
			var state = (SavReadState) readerState;
			return GameDataReader.ReadSaveMeta(state.SavInput, ref state.SaveMetaReaded);
		}

		public override SaveGame ReadSaveGame(IReaderState readerState, SaveGameMeta saveMeta)
		{
			var state = (SavReadState) readerState;
			return GameDataReader.ReadSaveGame(state.SavInput, ref state.SaveMetaReaded, ref state.SaveGameReaded, saveMeta);
		}

		public override BitmapFrame ReadScreenshot(IReaderState readerState)
		{
			var state = (SavReadState) readerState;
			return GameDataReader.ReadScreenshot(state.SavInput, ref state.SaveMetaReaded, ref state.SaveGameReaded, ref state.ScreenshotReaded);
		}
	}
}
