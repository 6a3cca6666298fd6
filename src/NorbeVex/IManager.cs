namespace NorbeVex
{
    /// <summary>
    /// A system manager held by GameManager: initialised once, updated every frame, released
    /// with the GameManager.
    /// </summary>
    public interface IManager
    {
        void Init();
        void Release();
        void Update();
    }
}
