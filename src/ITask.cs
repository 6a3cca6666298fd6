/// <summary>
/// Single callback, OnFinishTask, for an implementer to handle a finished task.
/// </summary>
public interface ITask
{
    void OnFinishTask();
}
