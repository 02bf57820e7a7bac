/*
 * Asset base class; calls to InitSrDebugger compile only in the editor or in development builds.
 */
using System.Diagnostics;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    public abstract class BaseSrDebuggerAdapter : ScriptableObject
    {
        [Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
        public abstract void InitSrDebugger();
    }
}
