/*
 * Buffers one match's moves under packed game/move keys and its files by format, and remembers the
 * last key the server confirmed. The sender asks GetNextUnsavedKey for the next key, sends the
 * moves GetNextUnsaved returns for it, then moves the mark on with SetLastSavedKey.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Ralvoro.Types;

namespace Ralvoro.Inet
{
	class MatchInfo
	{
		public	int	id;
		public	int	scoreW;
		public	int	scoreB;
		public	TSolvatoMatchParameters info;

		private int last_saved_move_key;
		Dictionary<int, MoveInfo> _moves = new Dictionary<int, MoveInfo>();
		Dictionary<string, string> _files = new Dictionary<string, string>();

		public void AddMove(int game_no, int move_no, string[] moves, string move_record)
		{
			// The game number goes in the upper bits and the move in the low 16, so game 2, move 5
			// gives 0x20005; a repeated key replaces the earlier moves.
			int		j = (game_no << 16) + move_no;

			if (_moves.ContainsKey(j))
				_moves[j] = new MoveInfo(moves, move_record);
			else
				_moves.Add(j, new MoveInfo(moves, move_record));
		}

		public MoveInfo GetNextUnsaved()
		{
			int	i = GetNextUnsavedKey();

			if (_moves.ContainsKey(i))
				return _moves[i];
			else
				return null;
		}

		/// <summary>
		/// False, with the key left as it was, when the text is not a hex number.
		/// </summary>
		public bool SetLastSavedKey(string key)
		{
			int value;
			if (!Int32.TryParse(key, NumberStyles.HexNumber, null, out value))
				return false;
			SetLastSavedKey(value);
			return true;
		}

		public void SetLastSavedKey(int key)
		{
			last_saved_move_key = key;
		}

		public void AddFile(string format, string file)
		{
			// Only the first file of each format is kept until the list is cleared.
			if (!_files.ContainsKey(format))
				_files.Add(format, file);
		}

		public Dictionary<string, string> GetFiles()
		{
			return _files;
		}

		internal int GetNextUnsavedKey()
		{
			int	i = last_saved_move_key + 1;

			// With no next move in this game, go to move 0 of the next game, so 0x20005 becomes
			// 0x30000.
			if (!_moves.ContainsKey(i))
				i = (last_saved_move_key & 0xff0000) + 0x010000;

			return i;
		}
	}
}
