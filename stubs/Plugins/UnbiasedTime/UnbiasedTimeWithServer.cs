// Stand-in for the UnbiasedTime plugin (server-checked variant): Now() answers the machine's clock;
// no time server is asked, so UpdateTimeOffset has nothing to do.
using System;

public class UnbiasedTimeWithServer
{
    static UnbiasedTimeWithServer instance;

    public static UnbiasedTimeWithServer Instance
    {
        get
        {
            if (instance == null) instance = new UnbiasedTimeWithServer();
            return instance;
        }
    }

    public DateTime Now()
    {
        return DateTime.Now;
    }

    public void UpdateTimeOffset()
    {
    }
}
