/*
 * Reads a save kept in two files: the game save data comes from one stream and the screenshot from
 * another, both held by the reader state that Read returns. The name comes from the path alone, so
 * ReadFileMeta reads no stream.
 */
using System.IO;
using System.Windows.Media.Imaging;
using Legacy.Core.SaveGameManagement;
using MMXSaveGameConverter.ViewModel;

namespace MMXSaveGameConverter
{
	/// <summary>
	/// A .lgs file holds the game save data; its screenshot is the .png of the same base name.
	/// </summary>
	internal sealed class LgsFileReader : FileReaderBase
	{
		readonly string _fullPath;

		public LgsFileReader(string fullPath)
		{
			_fullPath = fullPath;
		}

		public override IReaderState Read()
		{
			return new LgsReadState(_fullPath);
		}

		public override SaveFileMeta ReadFileMeta(IReaderState readerState)
		{
			return new SaveFileMeta(Path.GetFileNameWithoutExtension(_fullPath));
		}

		public override SaveGameMeta ReadSaveMeta(IReaderState readerState)
		{
			var state = (LgsReadState) readerState;
			return GameDataReader.ReadSaveMeta(state.LgsInput, ref state.SaveMetaReaded);
		}

		public override SaveGame ReadSaveGame(IReaderState readerState, SaveGameMeta saveMeta)
		{
			var state = (LgsReadState) readerState;
			return GameDataReader.ReadSaveGame(state.LgsInput, ref state.SaveMetaReaded, ref state.SaveGameReaded, saveMeta);
		}

		public override BitmapFrame ReadScreenshot(IReaderState readerState)
		{
			var state = (LgsReadState) readerState;
			// ReadPng sets no flag, so it is set here. The screenshot has its own stream, so no
			// game data has to be read before it.
			state.ScreenshotReaded = true;
			return GameDataReader.ReadPng(state.PngInput);
		}
	}
}
