/*
 * Update outcomes; Engine.OnUpdateFrame returns running, exit or demo completed.
 */
namespace MuffinSpace
{
    public enum EngineState
    {
        ENGINE_RUNNING,
        ENGINE_EXIT,
        ENGINE_LOSING_FOCUS,
        DemoCompleted,
        DemoCompletedRestart
    }
}
