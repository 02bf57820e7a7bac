/*
 * Drives the game from tests the way a player would. The constructor points Console output at a
 * buffer and then creates a Session. Do sends text commands to that Session and returns only what
 * was printed during the call, and Dispose puts the console back. Aiming works by casting a ray
 * from the gun's muzzle on each step and tapping once the wanted kind of target, or nothing, is in
 * line. Bigger moves such as clearing a stage or emptying the gun are loops over Hit and Miss.
 */
using System;
using System.IO;
using SpinnyGun.Play;
using TORDATRA.TelbetorStarterKit;
using UnityEngine;
using Xunit;

namespace SpinnyGun.Tests
{
    /// <summary>A player at the host: starts Play's session and types its commands; aims as a player does, by watching the gun.</summary>
    sealed class Player : IDisposable
    {
        /// <summary>
        /// Holds the writer that was current before SetOut, so Dispose can put back exactly that
        /// one.
        /// </summary>
        readonly TextWriter _console = Console.Out;
        readonly StringWriter _output = new StringWriter();
        public readonly Session session;

        public Player(string prefsFile = null, int seed = 1)
        {
            // The redirect comes before the Session exists, so anything the Session prints while
            // starting already goes into the buffer.
            Console.SetOut(_output);
            session = new Session(prefsFile, seed);
        }

        public void Dispose() => Console.SetOut(_console);

        /// <summary>Runs the commands and returns what the game printed meanwhile.</summary>
        public string Do(params string[] commands)
        {
            // This is the length of everything printed so far, and the result starts here. For
            // example, with 120 characters before and 150 after, Do returns the last 30.
            int start = _output.GetStringBuilder().Length;
            foreach (var command in commands)
                session.Execute(command);
            return _output.ToString().Substring(start);
        }

        public string output => _output.ToString();
        /// <summary>
        /// These are looked up on every access, so after a restart they find the current mode and
        /// the gun on the Player-tagged object.
        /// </summary>
        public SpinnyGunMode mode => MainProcess.instance.GetMode<SpinnyGunMode>();
        public Gun gun => GameObject.FindGameObjectWithTag("Player").GetComponent<Gun>();

        public void Play() => Do("click SpinnyGunMode.Clear", "wait 1.2");

        Target Aimed()
        {
            var muzzle = gun.equippedGun.muzzle;
            // Casts 20 units along the muzzle's right axis and hits only colliders on the Target
            // layer.
            var hit = Physics2D.Raycast(muzzle.position, muzzle.right, 20f, LayerMask.GetMask("Target"));
            // Null when nothing on the Target layer is in line, which is the case Miss waits for.
            return hit.collider == null ? null : hit.collider.GetComponent<Target>();
        }

        /// <summary>
        /// A tap only counts while a run is in progress and the gun is spinning and able to fire.
        /// Until then the loop keeps stepping.
        /// </summary>
        bool Ready => mode.isPlaying && gun.isSpinning && gun.canFire();

        void TapWhen(Func<Target, bool> aimed, string what)
        {
            // Gives up after 1200 steps and fails with the stage, ammo and play state.
            for (int frame = 0; frame < 1200; frame++)
            {
                if (Ready && aimed(Aimed()))
                {
                    Do("tap", "wait 0.5");
                    return;
                }
                StandIn.Step();
            }
            Assert.Fail($"The gun never aimed at {what} (stage {mode.currentStage}, ammo {gun.ammo}, playing {mode.isPlaying})");
        }

        /// <summary>
        /// Skips destroyed targets and matches allies only when ally is true, so a plain Hit never
        /// aims at an ally.
        /// </summary>
        public void Hit(bool ally = false) => TapWhen(t => t != null && !t._isDestroyed && t.isAlly == ally, ally ? "an ally" : "a target");

        public void Miss() => TapWhen(t => t == null, "the empty track");

        /// <summary>Misses until the gun is empty: the shot that empties it ends the run (or offers the save-me).</summary>
        public void EmptyTheGun()
        {
            // Relies on each Miss using up ammo. The wait afterwards gives the game over or
            // save-me time to appear.
            while (gun.ammo > 0)
                Miss();
            Do("wait 2");
        }

        public void ClearStage()
        {
            int stage = mode.currentStage;
            // Keeps hitting until the stage number changes, however many targets the stage needs.
            while (mode.currentStage == stage)
                Hit();
        }

        public void ReachStage(int stage)
        {
            // The wait after the last clear lets the reached stage get going before callers act on
            // it.
            while (mode.currentStage < stage)
                ClearStage();
            Do("wait 5");
        }
    }
}
