// Stand-in for the UnionAssets plug-ins' event types: the event with its data and the two listener delegates.
// Not the plug-in; enough for the game's scripts to run.
using System;

namespace UnionAssets.FLE
{
    public delegate void EventHandlerFunction();

    public delegate void DataEventHandlerFunction(CEvent e);

    public class CEvent
    {
        public CEvent(object data)
        {
            this.data = data;
        }

        public object data { get; private set; }
    }
}
