/*
 * Declares shared types: an action enum, parameterless, datagram and corel callback delegates, and
 * a sound-player interface.
 */
namespace Ralvoro.Corel
{
	/// <summary>
	/// The last three names alias atMove, atSkipMove and atDouble; atGameEnd has no alias.
	/// </summary>
	public enum TSolvatoActionType { atMove, atSkipMove, atDouble, atGameEnd, PlayingMove = atMove, BearingMove = atSkipMove, Passing = atDouble };

	public delegate void TSolvatoEvent();

	public delegate void TSolvatoDatagramEvent( TSolvatoDatagram datagram );

	public delegate void TSolvatoCorelEvent( TSolvatoCorel corel, Types.TSolvatoCorelEventType eventType );

	public interface ISolvatoSoundPlayer
	{
		bool UseBeeper {get; set;}
		void SetComManager( TSolvatoComManager aComManager );
		void Play( Types.TSolvatoSound aSound, Types.TSolvatoPlayerColor aPlayer );
	}
}
