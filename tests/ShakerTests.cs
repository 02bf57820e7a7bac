/*
 * Checks that Shaker.Shake(2f, 1f) has finished by 2.2 s and leaves the object's local position
 * back at zero, where it started.
 */
using TORDATRA.TelbetorStarterKit;
using UnityEngine;
using Xunit;

namespace SpinnyGun.Tests
{
    public class ShakerTests
    {
        [Fact]
        public void AShakeLastsItsDurationAndEndsWhereItBegan()
        {
            Kit.Start(() => new GameObject("Shaken").AddComponent<Shaker>());
            var shaker = Object.FindObjectOfType<Shaker>();
            shaker.Shake(2f, 1f);
            StandIn.Run(2.2f);
            Assert.Equal(Vector3.zero, shaker.transform.localPosition);
        }
    }
}
