using System;
using System.Globalization;
using System.Linq;
using System.Text;
using TORDATRA.TelbetorStarterKit;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace SpinnyGun.Play
{
    /// <summary>One start of the game: the scene built, then the player's commands played on it.</summary>
    public class Session
    {
        const string Fire = "Fire1";

        public bool hasQuit => StandIn.hasQuit;

        public Session(string prefsFile = null, int? seed = null)
        {
            StandIn.Reset();
            if (prefsFile != null)
                StandIn.UsePrefsFile(prefsFile);
            if (seed.HasValue)
                StandIn.Seed(seed.Value);
            StandIn.LoadScene(Scene.Build);
            StandIn.Step();
        }

        public void Execute(string line)
        {
            var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (hasQuit || words.Length == 0 || words[0].StartsWith("#"))
                return;
            switch (words[0])
            {
                case "tap":
                    StandIn.PressButton(Fire);
                    Touch(true);
                    StandIn.Step();
                    StandIn.ReleaseButton(Fire);
                    Touch(false);
                    StandIn.Step();
                    break;
                case "hold":
                    StandIn.PressButton(Fire);
                    Touch(true);
                    StandIn.Step();
                    break;
                case "release":
                    StandIn.ReleaseButton(Fire);
                    Touch(false);
                    StandIn.Step();
                    break;
                case "wait":
                    StandIn.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                    break;
                case "click":
                    Click(words[1]);
                    break;
                case "press":
                    Press(string.Join(" ", words.Skip(1)));
                    break;
                case "show":
                    Console.Write(Show());
                    break;
                case "pause":
                    StandIn.Pause(true);
                    StandIn.Step();
                    break;
                case "resume":
                    StandIn.Pause(false);
                    StandIn.Step();
                    break;
                case "quit":
                    StandIn.Pause(true);
                    StandIn.Quit();
                    break;
                default:
                    Console.WriteLine($"Unknown command: {words[0]}");
                    break;
            }
        }

        static bool CanPress(Button button) => button.isActiveAndEnabled && button.IsInteractable() && Reachable(button);

        /// <summary>Under a finger: while a popup is open, only what is on the popup on top.</summary>
        static bool Reachable(Component c)
        {
            var popups = Object.FindObjectOfType<PopupView>();
            return popups == null || !popups.isOpen || c.GetComponentInParent<Popup>() == popups.current;
        }

        /// <summary>A press of the button: its listeners run, what they throw is reported as the engine reports it.</summary>
        static void Invoke(Button button)
        {
            try
            {
                button.onClick.Invoke();
            }
            catch (Exception e)
            {
                StandIn.ReportException(e);
            }
            StandIn.Step();
        }

        /// <summary>Presses the button the scene wires to Type.Method.</summary>
        void Click(string typeAndMethod)
        {
            var parts = typeAndMethod.Split('.');
            var button = Object.FindObjectsOfType<Button>().FirstOrDefault(b => CanPress(b) && b.onClick.persistentCalls.Any(
                c => c.target != null && c.target.GetType().Name == parts[0] && c.methodName == parts[1]));
            if (button == null && DebugOption(parts[0], parts[1]))
                return;
            if (button == null)
            {
                Console.WriteLine($"No button for {typeAndMethod} can be pressed now.");
                return;
            }
            Invoke(button);
        }

        /// <summary>The debug options panel (SRDebugger's, not rebuilt): runs an option of SROptions.Current.</summary>
        static bool DebugOption(string type, string method)
        {
            if (type != nameof(SROptions))
                return false;
            var option = typeof(SROptions).GetMethod(method, Type.EmptyTypes);
            if (option == null)
                return false;
            try
            {
                option.Invoke(SROptions.Current, null);
            }
            catch (System.Reflection.TargetInvocationException e)
            {
                StandIn.ReportException(e.InnerException);
            }
            StandIn.Step();
            return true;
        }

        /// <summary>Presses the active button on the object of that name (the Nth one, counted from 1, where several share it).</summary>
        void Press(string name)
        {
            int nth = 1;
            var words = name.Split(' ');
            if (words.Length > 1 && int.TryParse(words[^1], out nth))
                name = string.Join(" ", words[..^1]);
            else
                nth = 1;
            var button = Object.FindObjectsOfType<Button>().Where(b => b.name == name && CanPress(b)).Skip(nth - 1).FirstOrDefault();
            if (button == null)
            {
                Console.WriteLine($"No button named {name} can be pressed now.");
                return;
            }
            Invoke(button);
        }

        /// <summary>Enabled, and under no CanvasGroup faded out (up to one that ignores its parents).</summary>
        static bool Visible(Behaviour b)
        {
            if (!b.enabled)
                return false;
            for (var t = b.transform; t != null; t = t.parent)
                foreach (var group in t.GetComponents<CanvasGroup>())
                {
                    if (group.enabled && group.alpha <= 0f)
                        return false;
                    if (group.enabled && group.ignoreParentGroups)
                        return true;
                }
            return true;
        }

        /// <summary>The finger on the screen: the touch areas (EventTriggers) shown under it get it, unless a popup covers them.</summary>
        static void Touch(bool down)
        {
            var data = new PointerEventData(EventSystem.current);
            foreach (var trigger in Object.FindObjectsOfType<EventTrigger>())
                if (trigger.isActiveAndEnabled && Visible(trigger) && Reachable(trigger))
                {
                    if (down)
                        trigger.OnPointerDown(data);
                    else
                        trigger.OnPointerUp(data);
                }
        }

        /// <summary>
        /// The open views, pages and popups (a covered popup marked so), with the texts on them and the buttons that can be
        /// pressed there now, by the name press takes; in a run, the play field.
        /// </summary>
        public static string Show()
        {
            var text = new StringBuilder();
            var buttons = Object.FindObjectsOfType<Button>().Where(CanPress).ToList();
            var names = buttons.Select(b => buttons.Count(o => o.name == b.name) == 1 ? b.name
                : $"{b.name} {buttons.Where(o => o.name == b.name).ToList().IndexOf(b) + 1}").ToList();
            void List(Component owner, string indent)
            {
                foreach (var t in owner.GetComponentsInChildren<Text>())
                    if (Owner(t) == owner && !string.IsNullOrEmpty(t.text) && Visible(t))
                        text.AppendLine($"{indent}{t.name}: {t.text}");
                var here = names.Where((name, i) => Owner(buttons[i]) == owner).ToList();
                if (here.Count > 0)
                    text.AppendLine($"{indent}buttons: {string.Join(", ", here)}");
            }
            foreach (var view in Object.FindObjectsOfType<View>())
            {
                text.AppendLine($"[{view.GetType().Name}]");
                List(view, "  ");
                foreach (var popup in view.GetComponentsInChildren<Popup>())
                {
                    text.AppendLine($"  ({popup.GetType().Name}{(Reachable(popup) ? "" : ", covered")})");
                    List(popup, "    ");
                }
            }
            if (MainProcess.instance != null && MainProcess.instance.currentMode() is SpinnyGunMode mode && mode.isPlaying)
                PlayField(text, mode);
            return text.ToString();
        }

        /// <summary>The popup or else the view a UI element is on.</summary>
        static Component Owner(Component c) => (Component)c.GetComponentInParent<Popup>() ?? c.GetComponentInParent<View>();

        /// <summary>
        /// The run as the screen shows it: score, ammo, the gun's heading and each target's bearing from the gun, in degrees
        /// counter-clockwise from the right (as Unity's rotation about z).
        /// </summary>
        static void PlayField(StringBuilder text, SpinnyGunMode mode)
        {
            var gun = GameObject.FindGameObjectWithTag("Player").GetComponent<Gun>();
            var muzzle = gun.equippedGun.muzzle.right;
            text.AppendLine("[Play field]");
            text.AppendLine($"  Score: {StatsManager.instance.currentScore}  Ammo: {gun.ammo}  Heading: {Degrees(muzzle)}");
            foreach (var target in mode.spawnedTargets)
                if (target != null && !target._isDestroyed)
                    text.AppendLine($"  {target.name}: bearing {Degrees(target.transform.position - gun.transform.position)}, "
                        + $"{(target.isBoss ? "boss" : target.isAlly ? "ally" : "enemy")}, lives {target.hp}");
        }

        static string Degrees(Vector3 direction) => ((Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg + 360f) % 360f).ToString("0", CultureInfo.InvariantCulture);
    }
}
