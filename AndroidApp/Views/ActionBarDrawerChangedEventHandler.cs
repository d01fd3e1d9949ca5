/*
 * Event handler delegate taking a sender and ActionBarDrawerEventArgs for drawer-change events.
 */
namespace AndroidApp.Views
{
    public delegate void ActionBarDrawerChangedEventHandler(object s, ActionBarDrawerEventArgs e);
}
