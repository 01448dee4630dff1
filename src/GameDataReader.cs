using System.IO;
using System.Windows.Media.Imaging;
using Legacy.Core.SaveGameManagement;

namespace MMXSaveGameConverter
{
	/// <summary>
	/// Reads the game save data and the screenshot that the formats share. A stream is read in
	/// order: each method first reads what comes before its part and is not read yet, as the
	/// flags tell, and sets its own flag.
	/// </summary>
	internal static class GameDataReader
	{
		public static SaveGameMeta ReadSaveMeta(Stream input, ref bool saveMetaReaded)
		{
			saveMetaReaded = true;
			// Not disposed: the reader state owns the stream.
			return SaveGame.ReadMetaData(new BinaryReader(input));
		}

		public static SaveGame ReadSaveGame(Stream input, ref bool saveMetaReaded, ref bool saveGameReaded, SaveGameMeta saveMeta)
		{
			if (!saveMetaReaded)
			{
				ReadSaveMeta(input, ref saveMetaReaded);
			}
			var saveGame = new SaveGame(saveMeta);
			saveGame.Read(new BinaryReader(input));
			saveGameReaded = true;
			return saveGame;
		}

		/// <summary>
		/// The screenshot that follows the game save data: Int32 length, then that many bytes of PNG.
		/// </summary>
		public static BitmapFrame ReadScreenshot(Stream input, ref bool saveMetaReaded, ref bool saveGameReaded, ref bool screenshotReaded)
		{
			if (!saveGameReaded)
			{
				ReadSaveGame(input, ref saveMetaReaded, ref saveGameReaded, default(SaveGameMeta));
			}
			var reader = new BinaryReader(input);
			var png    = reader.ReadBytes(reader.ReadInt32());
			screenshotReaded = true;
			return ReadPng(new MemoryStream(png));
		}

		/// <summary>
		/// Loaded at once, so that the image outlives the stream.
		/// </summary>
		public static BitmapFrame ReadPng(Stream png)
		{
			return BitmapFrame.Create(png, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
		}
	}
}
