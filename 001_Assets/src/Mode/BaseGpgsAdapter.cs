/*
 * Asset base class; calls to InitGpgs compile only in builds that define UNITY_ANDROID.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.Diagnostics;

namespace TORDATRA.TelbetorStarterKit
{
    public abstract class BaseGpgsAdapter : ScriptableObject
    {
        [Conditional("UNITY_ANDROID")]
        public abstract void InitGpgs();
    }
}
