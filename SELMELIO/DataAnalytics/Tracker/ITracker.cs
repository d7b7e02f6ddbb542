using SELMELIO.DataAnalytics.Activity;

namespace SELMELIO.DataAnalytics.Tracker
{
    public interface ITracker
    {
        void OnEvent(EventActivity activity);

        void NotifySync();
    }
}
