// Stand-in for the local-notifications plugin: the description of one scheduled notification.
using System;
using UnityEngine;

public class NotificationParams
{
    public int Id;
    public TimeSpan Delay;
    public string Title;
    public string Message;
    public string Ticker;
    public string LargeIcon;
    public bool Sound;
    public bool Vibrate;
    public bool Light;
    public Color SmallIconColor;
}
