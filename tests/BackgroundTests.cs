/*
 * Checks that a Background holding a single texture, asked on a worker task for its next one, ends
 * that pick within five seconds and then shows the same texture on its renderer's material.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

namespace SpinnyGun.Tests
{
    public class BackgroundTests
    {
        [Fact]
        public async Task ABackgroundWithOneTextureFadesBackToIt()
        {
            Background background = null;
            var texture = new Texture2D(1, 1);
            Kit.Start(() =>
            {
                var quad = new GameObject("Background");
                // A material, even one with a null shader, gives the renderer something for the
                // check at the end to read.
                quad.AddComponent<SpriteRenderer>().sharedMaterial = new Material((Shader)null);
                background = quad.AddComponent<Background>();
                background.textures = new[] { texture };
            });
            // Aside, so that a pick that never ends fails the test instead of hanging it; a second texture then ends it.
            var pick = Task.Run(background.SelectNextBackground);
            bool picked = await Task.WhenAny(pick, Task.Delay(TimeSpan.FromSeconds(5))) == pick;
            if (!picked)
            {
                background.textures = new[] { texture, new Texture2D(1, 1) };
                // Waits for the freed pick so it is not left running when the assertion below
                // fails the test.
                await pick;
            }
            Assert.True(picked);
            StandIn.Run(1f);
            Assert.Same(texture, background.GetComponent<Renderer>().material.mainTexture);
        }
    }
}
