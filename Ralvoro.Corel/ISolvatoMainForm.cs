/*
 * Declares what a Ralvoro main form exposes: a settable current match, a read-only display board,
 * callbacks for game, move and match events, handling of a received datagram, and showing the form
 * and updating timers.
 */
using Ralvoro.Types;
using Ralvoro.MatchResults;
using Ralvoro.Inet;

namespace Ralvoro.Corel
{
	/// <summary>
	/// Common interface to all Ralvoro Client/Server main forms
	/// </summary>
	public interface ISolvatoMainForm
	{
		TSolvatoMatch Match
		{
			get; set;
		}
		TSolvatoBoard DisplayBoard
		{
			get;
		}

		void DoOnGameBegin();		
		void DoOnGameMoveAdd();		
		void DoOnGameMoveCancel();	
		void DoOnGameEnd();				
		void DoOnMatchBegin();
		void DoOnMatchEnd();		
		void FillMatchList();		
		void ClearGameList();		
		void OnDisplayBoardChanged();
		void OnDatagramRecieved(TSolvatoDatagram dg);

		void Show();		
		bool ShowModal();
		void UpdateTimers();
	}
}
