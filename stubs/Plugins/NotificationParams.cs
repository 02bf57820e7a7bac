// Stand-in for the local-notifications plugin: the description of one scheduled notification.
using System;

public class NotificationParams
{
    public int Id;
    public TimeSpan Delay;
    public string Title;
    public string Message;
}
