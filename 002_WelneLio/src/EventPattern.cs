using System;

namespace WelneLio
{
    /// <summary>
    /// One raised event: who raised it and its arguments.
    /// </summary>
    public class EventPattern<TEventArgs>
    {
        public object Sender { get; }

        public TEventArgs EventArgs { get; }

        public EventPattern(object sender, TEventArgs eventArgs)
        {
            Sender = sender;
            EventArgs = eventArgs;
        }
    }
}
