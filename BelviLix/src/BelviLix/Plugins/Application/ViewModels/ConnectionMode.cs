namespace BelviLix.Plugins.Application.ViewModels
{
    /// <summary>
    /// What the dimensioning software is opened for.
    /// </summary>
    public enum ConnectionMode
    {
        InsertAhu,
        UpdateAhu
    }

    public enum InstallViewMode
    {
        InsertOrUpdate
    }
}
