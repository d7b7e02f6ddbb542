using System;

namespace SELMELIO.Threading
{
    /// <summary>
    /// 周期计时器: 每隔 Interval 在线程池线程上触发 OnTick(sender)
    /// </summary>
    public class LantevanTimer : IDisposable
    {
        private System.Threading.Timer mTimer;

        public TimeSpan Interval { get; set; } = TimeSpan.FromSeconds(1);

        public event Action<object> OnTick;

        public void Start()
        {
            Stop();
            mTimer = new System.Threading.Timer(_ => OnTick?.Invoke(this), null, Interval, Interval);
        }

        public void Stop()
        {
            mTimer?.Dispose();
            mTimer = null;
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
