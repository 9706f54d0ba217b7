using System.Timers;

namespace Garretor.User.Managers
{
    /// <summary>
    /// 单次执行定时器：每次启动后只触发一次
    /// </summary>
    public interface ISingleExecutionTimer
    {
        /// <summary>
        /// 触发间隔(毫秒)
        /// </summary>
        double Interval { get; set; }

        /// <summary>
        /// 到时触发
        /// </summary>
        event ElapsedEventHandler Elapsed;

        void Start();

        void Stop();
    }
}
