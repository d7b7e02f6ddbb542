using System;
using System.Threading.Tasks;

namespace SELMELIO.Threading
{
    public static class TaskEx
    {
        public static Task Run(Action action)
        {
            return Task.Run(action);
        }
    }
}
