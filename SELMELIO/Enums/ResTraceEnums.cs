namespace SELMELIO.Enums
{
    /// <summary>Kind of a user resource (the cloud's resType number).</summary>
    public enum ResourceType
    {
    }

    /// <summary>Flags in a dragged resource's trace string (StringHelper.IsContain).</summary>
    public enum ResTraceType
    {
        Define = 1,
        Course = 2
    }

    /// <summary>Where a user resource comes from: this platform's library or the cloud drive.</summary>
    public enum UserResourceSourceType
    {
        U_LANTEVAN,
        U_Center
    }
}
