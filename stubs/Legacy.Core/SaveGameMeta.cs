// Stand-in for the game's own assembly: the save header, written from its callers in
// MMXSaveGameConverter.
using System;

namespace Legacy.Core.SaveGameManagement
{
	public struct SaveGameMeta
	{
		public DateTime Time       { get; }
		public TimeSpan PlayTime   { get; }
		public int      SaveNumber { get; }

		public SaveGameMeta(DateTime time, TimeSpan playTime, int saveNumber)
		{
			Time       = time;
			PlayTime   = playTime;
			SaveNumber = saveNumber;
		}
	}
}
