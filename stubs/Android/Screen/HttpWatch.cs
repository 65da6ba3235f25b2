// Stand-in for the phone's network activity light: counts the HTTP requests in flight, so the screen knows the app is still at work.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Android.Screen
{
    internal sealed class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        static int inFlight;

        static HttpWatch()
        {
            DiagnosticListener.AllListeners.Subscribe(new HttpWatch());
        }

        public static int InFlight => Volatile.Read(ref inFlight);

        public static void Start()
        {
        }

        public void OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
                listener.Subscribe(this);
        }

        public void OnNext(KeyValuePair<string, object> value)
        {
            if (value.Key == "System.Net.Http.HttpRequestOut.Start")
                Interlocked.Increment(ref inFlight);
            else if (value.Key == "System.Net.Http.HttpRequestOut.Stop")
                Interlocked.Decrement(ref inFlight);
        }

        public void OnCompleted()
        {
        }

        public void OnError(Exception error)
        {
        }
    }
}
