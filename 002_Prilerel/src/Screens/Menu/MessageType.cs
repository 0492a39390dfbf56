/*
 * Dialog button sets; OK is a second name for Ok, value 0.
 */
namespace Prilerel.Screens.Menu
{
	public enum MessageType
	{
		Ok,
		YesNo,

		OK = Ok,
	}
}
