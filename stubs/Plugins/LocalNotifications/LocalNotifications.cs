// Stand-in for the device's local notifications service: nothing is shown; planned notifications
// are kept by id, so what the game planned or cancelled can be read back.
using System.Collections.Generic;

public static class LocalNotifications
{
    public class Planned { public string title, message; public double seconds; }

    public static readonly Dictionary<int, Planned> planned = new Dictionary<int, Planned>();

    public static void CancelAll() { planned.Clear(); }
    public static void Schedule(int id, string title, string message, double seconds)
    {
        planned[id] = new Planned { title = title, message = message, seconds = seconds };
    }
    public static void Cancel(int id) { planned.Remove(id); }
}
