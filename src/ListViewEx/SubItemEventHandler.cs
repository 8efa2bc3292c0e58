/*
 * Declares handler signatures for subitem events and subitem end-editing events.
 */
namespace ListViewEx
{
	public delegate void SubItemEventHandler(object sender, SubItemEventArgs e);

	public delegate void SubItemEndEditingEventHandler(object sender, SubItemEndEditingEventArgs e);
}
