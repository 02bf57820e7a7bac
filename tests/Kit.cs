using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SpinnyGun.Tests
{
    /// <summary>Starts the app the way the player does: an empty engine, the prefs file of this device, the scene, a first frame.</summary>
    static class Kit
    {
        /// <summary>
        /// A new file per call, so no test reads another test's saved prefs.
        /// </summary>
        public static string NewPrefsFile() => Path.Combine(Path.GetTempPath(), "spinnygun-" + Guid.NewGuid() + ".prefs");

        public static void Start(Action buildScene, string prefsFile = null)
        {
            StandIn.Reset();
            if (prefsFile != null)
                StandIn.UsePrefsFile(prefsFile);
            StandIn.LoadScene(buildScene);
            StandIn.Step();
            // An exception thrown while the scene awakes or during the first frame fails the start
            // itself.
            Assert.Empty(StandIn.exceptions);
        }
    }
}
