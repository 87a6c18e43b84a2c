namespace ContentEngine.Core.Tags
{
    /// <summary>
    /// Names of the system tags.
    /// </summary>
    public static class Tag
    {
        public const string sys_temporary = "sys_temporary";
    }
}
