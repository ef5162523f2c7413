namespace LibEscloud
{
    /// <summary>
    /// Picks the base address; Private selects the qas-contents host.
    /// </summary>
    public enum ServerType
    {
        Public,
        Private,
    }
}
