// Stand-in for Mono.Android (not served here): intents, receivers and the system's broadcast delivery (on the receiver's UI thread, sticky for later receivers).
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Android.Content
{
    public class Intent : Java.Lang.Object
    {
        public Intent(string action)
        {
            Action = action;
        }

        public string Action { get; set; }
    }

    public class IntentFilter : Java.Lang.Object
    {
        private readonly List<string> _actions = new List<string>();

        public IntentFilter(string action)
        {
            AddAction(action);
        }

        public void AddAction(string action) => _actions.Add(action);

        public bool HasAction(string action) => _actions.Contains(action);
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    internal static class Broadcasts
    {
        private sealed class Registration
        {
            public Context Context;
            public BroadcastReceiver Receiver;
            public IntentFilter Filter;
            public SynchronizationContext UiContext;
        }

        private static readonly object Gate = new object();
        private static readonly List<Registration> Registrations = new List<Registration>();
        private static readonly Dictionary<string, Intent> Sticky = new Dictionary<string, Intent>();

        public static Intent Register(Context context, BroadcastReceiver receiver, IntentFilter filter)
        {
            var registration = new Registration
            {
                Context = context, Receiver = receiver, Filter = filter, UiContext = SynchronizationContext.Current
            };
            Intent sticky;
            lock (Gate)
            {
                Registrations.Add(registration);
                sticky = Sticky.Values.FirstOrDefault(i => filter.HasAction(i.Action));
            }
            // As Android does, a sticky broadcast already sent reaches the new receiver too.
            if (sticky != null && receiver != null)
                Deliver(registration, sticky);
            return sticky;
        }

        public static void Unregister(BroadcastReceiver receiver)
        {
            lock (Gate)
            {
                if (Registrations.RemoveAll(r => r.Receiver == receiver) == 0)
                    throw new Java.Lang.IllegalArgumentException("Receiver not registered: " + receiver);
            }
        }

        public static void Send(Intent intent)
        {
            List<Registration> targets;
            lock (Gate)
            {
                Sticky[intent.Action] = intent;
                targets = Registrations.Where(r => r.Filter.HasAction(intent.Action)).ToList();
            }
            foreach (var registration in targets)
                Deliver(registration, intent);
        }

        private static void Deliver(Registration registration, Intent intent)
        {
            void Receive()
            {
                // A receiver unregistered meanwhile gets nothing.
                lock (Gate)
                    if (!Registrations.Contains(registration)) return;
                registration.Receiver.OnReceive(registration.Context, intent);
            }

            if (registration.UiContext != null)
                registration.UiContext.Post(_ => Receive(), null);
            else
                Receive();
        }
    }
}
