using CTSoundCore;

namespace Meltazo
{
    /// <summary>
    /// Allows you to subscribe to events by getting subscribe (Creative calls it "register") request callbacks.
    /// </summary>
    class EventMonitor : ICallback
    {
        /// <summary>
        /// Reports when events happen.
        /// </summary>
        public event EventCallbackHandler CallbackHandler;

        public void EventCallback(_stEventInfo eventInfo)
        {
            Util.PrintDebug("EventMonitor Receive: " + eventInfo.eventData.callbackParam.featureId + " + " + eventInfo.eventData.callbackParam.paramId.ToString("X"));
            // With no subscribers the event is null, and invoking it directly would throw
            // NullReferenceException.
            if (CallbackHandler != null)
                CallbackHandler(eventInfo);
            // Logged after the handlers return, so the two messages bracket the handlers' work.
            Util.PrintDebug("EventMonitor finish: " + eventInfo.eventData.callbackParam.featureId + " + " + eventInfo.eventData.callbackParam.paramId.ToString("X"));
        }
    }
}
