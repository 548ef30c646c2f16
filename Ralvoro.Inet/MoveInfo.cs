/*
 * Holds the move strings and record sent under one move key.
 */
using Ralvoro.Types;

namespace Ralvoro.Inet
{
	class MoveInfo
	{
		public	string[]	moves;
		public	string	move_record;

		public MoveInfo(string[] mvs, string rec)
		{
			moves = mvs;
			move_record = rec;
		}
	}
}
