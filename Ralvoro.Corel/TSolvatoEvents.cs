/*
 * Declares one parameterless delegate type returning nothing, matching TSolvatoEvent's signature.
 */
namespace Ralvoro.Corel
{
	public delegate void TSolvatoSerialPortEvents();
}
