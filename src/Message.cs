/// <summary>
/// Messages an agent's graph receives through Agent.NotifyMessage. The Listen node of the same
/// type picks them up.
/// </summary>
public static class Message
{
    public enum Type
    {
        Attack
    }
}
