// Stand-in for the game's own assembly: reads the game save data, written from its callers in
// MMXSaveGameConverter. Header: string time "yyyy-MM-dd HH:mm", Int64 play time ticks, Int32 save
// number. Body: Int32 count, then count times string key, Int32 length, that many bytes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Legacy.Core.SaveGameManagement
{
	public class SaveGame
	{
		readonly List<KeyValuePair<string, byte[]>> _entries = new List<KeyValuePair<string, byte[]>>();

		public SaveGame(SaveGameMeta meta)
		{
		}

		public int Count => _entries.Count;

		/// <summary>
		/// A time text that doesn't parse gives default(SaveGameMeta), whose Time is in year 1.
		/// </summary>
		public static SaveGameMeta ReadMetaData(BinaryReader reader)
		{
			string time       = reader.ReadString();
			long   playTime   = reader.ReadInt64();
			int    saveNumber = reader.ReadInt32();
			DateTime parsed;
			if (!DateTime.TryParseExact(time, "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed))
			{
				return default(SaveGameMeta);
			}
			return new SaveGameMeta(parsed, new TimeSpan(playTime), saveNumber);
		}

		public void Read(BinaryReader reader)
		{
			int count = reader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				string key    = reader.ReadString();
				int    length = reader.ReadInt32();
				_entries.Add(new KeyValuePair<string, byte[]>(key, reader.ReadBytes(length)));
			}
		}
	}
}
