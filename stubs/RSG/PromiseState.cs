// Stand-in for the RSG C# promises library (RSG.Promise): written from this game's callers.
namespace RSG
{
    public enum PromiseState
    {
        Pending,
        Resolved,
        Rejected
    }
}
