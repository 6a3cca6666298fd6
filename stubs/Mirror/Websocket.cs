// Stand-in for Mirror (networking): working host-mode replacement. The game only imports the
// Mirror.Websocket namespace; a namespace needs a type to exist, so it holds this empty marker.
namespace Mirror.Websocket
{
    internal static class WebsocketNamespace
    {
    }
}
