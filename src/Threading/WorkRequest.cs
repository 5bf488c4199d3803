/*
 * Defines a unit of work that a Worker thread runs by calling Execute.
 */
namespace Saga.Threading
{
    public abstract class WorkRequest
    {
        public abstract void Execute();
    }
}
