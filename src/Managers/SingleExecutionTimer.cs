/*
 * A System.Timers.Timer with AutoReset off: each Start raises Elapsed only once.
 */
using System.Timers;

namespace Garretor.User.Managers
{
    /// <summary>
    /// 单次执行定时器
    /// </summary>
    public class SingleExecutionTimer : Timer, ISingleExecutionTimer
    {
        public SingleExecutionTimer(double interval) : base(interval)
        {
            AutoReset = false;
        }
    }
}
