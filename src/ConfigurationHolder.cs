/*
 * An empty holder with no state, created once by UpdaterApplication.InitializeServices.
 */
namespace ObmeVex;

internal sealed class ConfigurationHolder
{
    public ConfigurationHolder() { }
}
