/*
 * Asset base type whose subclasses start sessions and log named events with parameters.
 */
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit.Tracking
{
    public abstract class TrackingHandler : ScriptableObject
    {
        public abstract void OnStartSession();
        public abstract void LogEvent(string name, object parameters);
    }
}
